CREATE DATABASE IF NOT EXISTS LIMS;
USE LIMS;

CREATE TABLE IF NOT EXISTS tbTestCategory
(
    TestCatID INT PRIMARY KEY,
    TestCatNm VARCHAR(100) NOT NULL,
    Quantity INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS tbTestTypeMaster
(
    TestTypeID INT PRIMARY KEY,
    TestCatID INT NOT NULL,
    TestTypeNm VARCHAR(100) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbTestParaMaster
(
    ParaID INT PRIMARY KEY,
    TestTypeID INT NOT NULL,
    ParaNm VARCHAR(100) NOT NULL
);

DELIMITER //

DROP PROCEDURE IF EXISTS sp_tbTestCategory //
CREATE PROCEDURE sp_tbTestCategory(IN flag INT, IN TestCatId INT, IN TestCatNm VARCHAR(100), IN TestCatDescription VARCHAR(500), IN Quantity INT,
    OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 6 THEN
        SELECT c.TestCatID, c.TestCatNm FROM tbTestCategory c ORDER BY c.TestCatID;
    ELSEIF flag = 7 THEN
        SELECT c.Quantity FROM tbTestCategory c WHERE c.TestCatID = TestCatId;
    END IF;
END //

DROP PROCEDURE IF EXISTS sp_tbTestTypeMaster //
CREATE PROCEDURE sp_tbTestTypeMaster(IN flag INT, IN TestTypeId INT, IN TestCatID INT, IN TestTypeNm VARCHAR(100), IN TestTypeDescription VARCHAR(500), IN Observation VARCHAR(500),
    OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 9 THEN
        SELECT t.TestTypeID, t.TestTypeNm FROM tbTestTypeMaster t WHERE t.TestCatID = TestCatID ORDER BY t.TestTypeID;
    END IF;
END //

DROP PROCEDURE IF EXISTS sp_tbTestParaMaster //
CREATE PROCEDURE sp_tbTestParaMaster(IN flag INT, IN ParaID INT, IN ParaNm VARCHAR(100), IN ParaNomenclature VARCHAR(100), IN ParaDescription VARCHAR(500), IN TestTypeID INT,
    IN Unit VARCHAR(50), IN ParaDataType VARCHAR(50), IN SetAsDefault INT, OUT ResultId VARCHAR(150), OUT OutParaID VARCHAR(150), OUT OutParaTable VARCHAR(150))
BEGIN
    IF flag = 8 THEN
        SELECT p.ParaID, p.ParaNm FROM tbTestParaMaster p WHERE p.TestTypeID = TestTypeID ORDER BY p.ParaID;
    END IF;
END //

DELIMITER ;

CREATE USER IF NOT EXISTS 'lims'@'localhost' IDENTIFIED BY 'lims';
GRANT ALL ON LIMS.* TO 'lims'@'localhost';
