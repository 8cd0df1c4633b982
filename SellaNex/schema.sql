-- Database schema of SellaNex, created by start.sh and test.sh when missing.
CREATE TABLE IF NOT EXISTS Users (
    UserId serial PRIMARY KEY,
    Name varchar(50) NOT NULL UNIQUE,
    Password varchar(50) NOT NULL,
    Admin boolean NOT NULL DEFAULT false
);
CREATE TABLE IF NOT EXISTS Season (
    SeasonId serial PRIMARY KEY,
    Name varchar(50) NOT NULL,
    StartDate timestamp NOT NULL,
    EndDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Category (
    CategoryId serial PRIMARY KEY,
    Name varchar(50) NOT NULL,
    Color varchar(20),
    SortOrder int NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS EventDetail (
    EventDetailId serial PRIMARY KEY,
    EventDetailState int NOT NULL DEFAULT 0,
    Summary varchar(200) NOT NULL
);
CREATE TABLE IF NOT EXISTS Event (
    EventId serial PRIMARY KEY,
    EventState int NOT NULL DEFAULT 0,
    EventDetailId int NOT NULL REFERENCES EventDetail,
    CategoryId int NOT NULL REFERENCES Category
);
CREATE TABLE IF NOT EXISTS EventInstance (
    Id serial PRIMARY KEY,
    EventId int NOT NULL REFERENCES Event,
    StartDate timestamp NOT NULL,
    EndDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Member (
    MemberId serial PRIMARY KEY,
    Name varchar(100) NOT NULL,
    Street varchar(100),
    PostalCode varchar(10),
    City varchar(100),
    HomePhone varchar(30),
    Gsm varchar(30),
    WorkPhone varchar(30),
    Email varchar(100),
    AccountNumber varchar(50),
    FamilyInsurance varchar(50),
    VWBNumber varchar(20),
    BirthDate timestamp NOT NULL
);
CREATE TABLE IF NOT EXISTS Presence (
    PresenceId serial PRIMARY KEY,
    EventInstanceId int NOT NULL REFERENCES EventInstance,
    MemberId int NOT NULL REFERENCES Member,
    Present boolean NOT NULL DEFAULT false,
    InClubClothes boolean NOT NULL DEFAULT false,
    WearingHelmet boolean NOT NULL DEFAULT false,
    PresentOnStop boolean NOT NULL DEFAULT false,
    UNIQUE (EventInstanceId, MemberId)
);
-- Presences marked Present of every member in every season, 0 included.
CREATE OR REPLACE VIEW PresenceCount AS
SELECT m.MemberId, s.SeasonId,
       (SELECT count(*) FROM Presence p JOIN EventInstance ei ON ei.Id = p.EventInstanceId
         WHERE p.MemberId = m.MemberId AND p.Present
           AND ei.StartDate BETWEEN s.StartDate AND s.EndDate)::int AS Count
FROM Member m CROSS JOIN Season s;
