-- Database schema of Aanwezigheden (be.evtevik.aanwezigheden.db), created by start.sh and test.sh when missing.
CREATE TABLE IF NOT EXISTS Users (
    Id serial PRIMARY KEY,
    Name varchar(50) NOT NULL UNIQUE,
    Password varchar(50) NOT NULL,
    IsAdmin boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS Season (
    Id serial PRIMARY KEY,
    Name varchar(50) NOT NULL,
    StartDate timestamp NOT NULL,
    EndDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Category (
    Id serial PRIMARY KEY,
    Name varchar(50) NOT NULL,
    Color varchar(20)
);
CREATE TABLE IF NOT EXISTS Event (
    Id serial PRIMARY KEY,
    CategoryId int NOT NULL REFERENCES Category,
    Title varchar(200) NOT NULL,
    Description text,
    Location varchar(200),
    Contact varchar(200),
    IsDeleted boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS EventInstance (
    Id serial PRIMARY KEY,
    EventId int NOT NULL REFERENCES Event,
    StartDate timestamp NOT NULL,
    EndDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Member (
    Id serial PRIMARY KEY,
    Name varchar(100) NOT NULL,
    Street varchar(100),
    PostalCode varchar(10),
    City varchar(100),
    Phone varchar(30),
    Gsm varchar(30),
    WorkPhone varchar(30),
    Email varchar(100),
    AccountNumber varchar(50),
    Insurance varchar(50),
    VWBNumber varchar(20),
    BirthDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Presence (
    Id serial PRIMARY KEY,
    EventInstanceId int NOT NULL REFERENCES EventInstance,
    MemberId int NOT NULL REFERENCES Member,
    Present boolean NOT NULL DEFAULT false,
    Clothes boolean NOT NULL DEFAULT false,
    Helmet boolean NOT NULL DEFAULT false,
    Stop boolean NOT NULL DEFAULT false,
    UNIQUE (EventInstanceId, MemberId)
);
-- Presences marked Present of every member in every season, 0 included.
CREATE OR REPLACE VIEW PresenceCount AS
SELECT m.Id AS MemberId, s.Id AS SeasonId,
       (SELECT count(*) FROM Presence p JOIN EventInstance ei ON ei.Id = p.EventInstanceId
         WHERE p.MemberId = m.Id AND p.Present
           AND ei.StartDate BETWEEN s.StartDate AND s.EndDate)::int AS Count
FROM Member m CROSS JOIN Season s;
