CREATE TABLE OutSheet (
    ID int IDENTITY(1,1) PRIMARY KEY,
    SheetID nvarchar(50),
    ProductID nvarchar(50),
    Quantity int,
    ScanDate datetime,
    UserCode nvarchar(50)
);
CREATE TABLE PackageBarcode (
    SheetID nvarchar(50),
    ProductID nvarchar(50),
    Barcode nvarchar(100),
    PackageBarcode nvarchar(100),
    ScanDate datetime,
    UserName nvarchar(50),
    Lot nvarchar(50)
);
CREATE TABLE InSheet (
    ProductID nvarchar(50),
    Location nvarchar(50),
    ScanDate datetime,
    Quantity int,
    UserCode nvarchar(50)
);
