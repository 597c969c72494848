namespace JSONHelper
{
    /// <summary>
    /// 错误信息
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// 错误信息
        /// </summary>
        public string Description
        {
            get;
            set;
        }
        /// <summary>
        /// 成功标示
        /// </summary>
        public bool Sucess
        {
            get;
            set;
        }
        /// <summary>
        /// 错误码
        /// </summary>
        public string Code
        {
            get;
            set;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public ErrorInfo()
        {
            // Defaults mean "not successful, not initialized", so a missing Errors section never
            // reads as success.
            Sucess = false;
            Description = "未初始化";
            // Three characters, unlike the four-character trade code "0000".
            Code = "000";
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="sucess"></param>
        /// <param name="description"></param>
        /// <param name="code"></param>
        public ErrorInfo(bool sucess,string description,string code)
        {
            
            // Values are stored unchecked; null is allowed and is serialized as JSON null.
            Sucess = sucess;
            Description = description;
            Code = code;
        }

    }
}
