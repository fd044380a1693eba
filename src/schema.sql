CREATE DATABASE IF NOT EXISTS servicelog;
CREATE USER IF NOT EXISTS 'servicelog'@'localhost' IDENTIFIED BY 'servicelog';
GRANT ALL ON servicelog.* TO 'servicelog'@'localhost';
USE servicelog;
CREATE TABLE IF NOT EXISTS ServiceLog (
    Id INT AUTO_INCREMENT PRIMARY KEY,
    RequestUri TEXT,
    RequestMessage LONGTEXT,
    ResMessage LONGTEXT
);
DELIMITER //
CREATE OR REPLACE PROCEDURE sp_TPA_InsertServiceLog(IN RequestUri TEXT, IN RequestMessage LONGTEXT)
BEGIN
    INSERT INTO ServiceLog (RequestUri, RequestMessage) VALUES (RequestUri, RequestMessage);
    SELECT LAST_INSERT_ID();
END //
CREATE OR REPLACE PROCEDURE SP_UpdateLogs(IN Id INT, IN ResMessage LONGTEXT)
BEGIN
    UPDATE ServiceLog SET ServiceLog.ResMessage = ResMessage WHERE ServiceLog.Id = Id;
END //
DELIMITER ;
