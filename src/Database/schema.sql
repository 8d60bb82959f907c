-- SelfUI database (MariaDB). Load into an existing database: mysql -uroot selfui < src/Database/schema.sql
-- menu_type is the MENU_TYPES value as an int (POLACARD = 0, PHOTOROLL = 1, ...).

CREATE TABLE devices (
    id INT AUTO_INCREMENT PRIMARY KEY,
    name VARCHAR(100) NOT NULL,
    remain_paper INT NOT NULL DEFAULT 0
);

INSERT INTO devices (id, name, remain_paper) VALUES (1, 'Kiosk 1', 700);

-- is_active: 1 single-use, 2 may be used again, 0 used up. discount: percent of the price.
CREATE TABLE barcodes (
    id INT AUTO_INCREMENT PRIMARY KEY,
    menu_type INT NOT NULL,
    barcode VARCHAR(100) NOT NULL,
    discount INT NOT NULL,
    is_active INT NOT NULL DEFAULT 1,
    used_at DATETIME NULL,
    INDEX (barcode)
);

CREATE TABLE menu_usages (
    id INT AUTO_INCREMENT PRIMARY KEY,
    device_id INT NOT NULL,
    menu_name VARCHAR(100) NOT NULL,
    created_at DATETIME NOT NULL
);

CREATE TABLE country_usages (
    id INT AUTO_INCREMENT PRIMARY KEY,
    device_id INT NOT NULL,
    country_code VARCHAR(10) NOT NULL,
    created_at DATETIME NOT NULL
);

CREATE TABLE cash_payments (
    id INT AUTO_INCREMENT PRIMARY KEY,
    device_id INT NOT NULL,
    menu_type INT NOT NULL,
    menu_name VARCHAR(100) NOT NULL,
    amount INT NOT NULL,
    created_at DATETIME NOT NULL
);

CREATE TABLE offers (
    id INT AUTO_INCREMENT PRIMARY KEY,
    device_id INT NOT NULL,
    menu_type INT NOT NULL,
    menu_name VARCHAR(100) NOT NULL,
    amount INT NOT NULL,
    created_at DATETIME NOT NULL
);

CREATE TABLE card_payments (
    id INT AUTO_INCREMENT PRIMARY KEY,
    device_id INT NOT NULL,
    menu_type INT NOT NULL,
    menu_name VARCHAR(100) NOT NULL,
    amount INT NOT NULL,
    card VARCHAR(50),
    terminal_id VARCHAR(50),
    batch_no VARCHAR(50),
    authorization_code VARCHAR(50),
    payment_date VARCHAR(20),
    payment_time VARCHAR(20),
    reference_no VARCHAR(50),
    merchant_id VARCHAR(50),
    acquirer_id VARCHAR(50),
    payment_type VARCHAR(50),
    created_at DATETIME NOT NULL
);

-- is_paid is set to 1 by the QR payment service once the payment is made.
CREATE TABLE qr_payments (
    id INT AUTO_INCREMENT PRIMARY KEY,
    payment_id VARCHAR(64) NOT NULL UNIQUE,
    device_id INT NOT NULL,
    menu_type INT NOT NULL,
    menu_name VARCHAR(100) NOT NULL,
    amount INT NOT NULL,
    is_paid TINYINT NOT NULL DEFAULT 0,
    created_at DATETIME NOT NULL
);
