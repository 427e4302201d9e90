CREATE TABLE RawEvent (MachineId INTEGER NOT NULL, RequestSent TEXT, DateTime TEXT NOT NULL, DataReceived TEXT, EventOccuredAt TEXT);
CREATE INDEX IX_RawEvent_DateTime ON RawEvent (MachineId, DateTime);
