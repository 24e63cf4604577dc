-- Asta's MySQL database, reduced to the tables and columns that MySqlExchange reads, with sample rows.
-- Loaded into Debian's MariaDB by scripts/mariadb.sh; the code connects in cp1251.
SET NAMES utf8mb4;
DROP DATABASE IF EXISTS asta;
CREATE DATABASE asta CHARACTER SET cp1251;
USE asta;

CREATE TABLE compstate (mac VARCHAR(20), PacketsTimeID INT NULL, PriceListID INT NULL, BlockTimeID INT NULL);
CREATE TABLE price_list_open_main (id INT PRIMARY KEY, DateTimeTrackID INT, Enable TINYINT);
CREATE TABLE price_list_open_date_time_tracks (Category INT, PriceListResID INT);
CREATE TABLE price_list_open_res (idRES INT PRIMARY KEY, PriceName VARCHAR(100));
CREATE TABLE price_list_block_main (id INT PRIMARY KEY, DateTimeTrackID INT, Enable TINYINT);
CREATE TABLE price_list_block_date_time_tracks (Category INT, PriceListResID INT);
CREATE TABLE price_list_block_res (idRES INT PRIMARY KEY, PriceName VARCHAR(100));
CREATE TABLE price_list_packet (id INT PRIMARY KEY, PacketName VARCHAR(100), Enable TINYINT);

INSERT INTO price_list_open_main VALUES (1, 11, 1), (2, 12, 0);
INSERT INTO price_list_open_date_time_tracks VALUES (11, 101), (12, 102);
INSERT INTO price_list_open_res VALUES (101, 'Свободная игра'), (102, 'Старый прайс');
INSERT INTO price_list_block_main VALUES (1, 21, 1);
INSERT INTO price_list_block_date_time_tracks VALUES (21, 201);
INSERT INTO price_list_block_res VALUES (201, 'Блок 2 часа');
INSERT INTO price_list_packet VALUES (1, 'Пакет Ночь', 1), (2, 'Свободная игра', 1), (3, 'Отключенный пакет', 0);

INSERT INTO compstate VALUES ('AA-BB-CC-00-22-01', 1, 1, NULL), ('AA-BB-CC-00-22-02', NULL, 1, 1),
    ('AA-BB-CC-00-22-03', 0, NULL, 1), ('AA-BB-CC-00-22-04', NULL, NULL, NULL);

CREATE USER IF NOT EXISTS 'asta'@'localhost' IDENTIFIED BY 'asta-pass';
CREATE USER IF NOT EXISTS 'asta'@'127.0.0.1' IDENTIFIED BY 'asta-pass';
GRANT SELECT ON asta.* TO 'asta'@'localhost';
GRANT SELECT ON asta.* TO 'asta'@'127.0.0.1';
