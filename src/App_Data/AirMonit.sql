-- AirMonit database: the tables that the service reads and writes.
CREATE TABLE AirEntry (
    CityElementID INT NOT NULL,
    Element NVARCHAR(50) NOT NULL,
    ElementValue INT NOT NULL,
    City NVARCHAR(50) NOT NULL,
    [Date] DATETIME NOT NULL
);

CREATE TABLE Alarms (
    CityElementID INT NOT NULL,
    Element NVARCHAR(50) NOT NULL,
    ElementValue INT NOT NULL,
    City NVARCHAR(50) NOT NULL,
    [Date] DATETIME NOT NULL,
    A_Element NVARCHAR(50) NOT NULL,
    A_ElementValue INT NOT NULL,
    A_City NVARCHAR(50) NOT NULL,
    A_Condition NVARCHAR(50) NOT NULL
);

CREATE TABLE UserEntry (
    UserID INT NOT NULL,
    Event NVARCHAR(50) NOT NULL,
    Temperature DECIMAL(5,2) NOT NULL,
    City NVARCHAR(50) NOT NULL,
    [Date] DATETIME NOT NULL
);
