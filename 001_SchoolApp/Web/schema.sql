-- The tables the SchoolApp web site's pages read and write (written from the SQL in 001_SchoolApp/src).
-- Load with: mysql schoolapp < schema.sql

CREATE TABLE IF NOT EXISTS Districts (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS Levels (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    LevelName VARCHAR(100) NOT NULL,
    ShortName VARCHAR(20) NOT NULL
);

CREATE TABLE IF NOT EXISTS Schools (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    Name VARCHAR(200) NOT NULL,
    EmailAddress VARCHAR(200),
    District_Id INT,
    LocalAddress VARCHAR(255),
    PhoneNumber VARCHAR(50),
    SchoolCode VARCHAR(10) NOT NULL,
    ExamCenterNumber VARCHAR(50),
    ThemeColor VARCHAR(20),
    Website VARCHAR(200),
    HeadTeacher VARCHAR(200),
    Motto VARCHAR(255),
    Logo VARCHAR(255),
    Level_Id INT,
    Status VARCHAR(20) NOT NULL DEFAULT 'Active'
);

CREATE TABLE IF NOT EXISTS Users (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    SchoolId INT NOT NULL,
    Name VARCHAR(200) NOT NULL,
    Username VARCHAR(100) NOT NULL,
    Email VARCHAR(200) NOT NULL,
    Phone VARCHAR(50) NOT NULL,
    Password CHAR(64) NOT NULL, -- SHA-256 of the password, lower-case hex
    Role VARCHAR(50) NOT NULL,
    RoleShort VARCHAR(10) NOT NULL,
    LoginCode VARCHAR(30) NOT NULL UNIQUE, -- {RoleShort}{n}.{SchoolCode}
    Status VARCHAR(20) NOT NULL DEFAULT 'Active',
    LoggedIn TINYINT(1) NOT NULL DEFAULT 0,
    LastLogin DATETIME NULL,
    Attempts INT NOT NULL DEFAULT 0,
    Locked TINYINT(1) NOT NULL DEFAULT 0,
    ResetToken CHAR(64) NULL, -- the password reset link's token (forgot-password.aspx), cleared when used
    ResetExpires DATETIME NULL,
    Created DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    Updated DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);
ALTER TABLE Users ADD COLUMN IF NOT EXISTS ResetToken CHAR(64) NULL;
ALTER TABLE Users ADD COLUMN IF NOT EXISTS ResetExpires DATETIME NULL;

CREATE TABLE IF NOT EXISTS Classes (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    ClassName VARCHAR(100) NOT NULL,
    ShortName VARCHAR(20) NOT NULL,
    SchoolId INT NOT NULL,
    CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
    UpdatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP ON UPDATE CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS Students (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    SchoolId INT NOT NULL,
    Surname VARCHAR(100) NOT NULL,
    FirstName VARCHAR(100) NOT NULL,
    Gender VARCHAR(10) NOT NULL,
    DOB DATE NULL,
    EnrollDate DATE NULL,
    Section VARCHAR(50),
    Address VARCHAR(255),
    FormerSchool VARCHAR(200),
    GradeJoining VARCHAR(50),
    ClassId INT NOT NULL,
    Stream VARCHAR(50),
    Picture VARCHAR(255), -- a path ~/img/students/<file>, as Schools.Logo
    ParentName VARCHAR(200),
    ParentPhone VARCHAR(50),
    NIN VARCHAR(50),
    CreatedAt DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);
