CREATE TABLE ProcessedEvent (MachineId INTEGER NOT NULL, EventId INTEGER NOT NULL, SessionId INTEGER, LineNumber INTEGER, LineStatus INTEGER, ClientRefId TEXT, OccuredAt TEXT, ExtraInfo TEXT, DeviceId TEXT, IsSync INTEGER NOT NULL DEFAULT 0, EventOccuredAt TEXT);
CREATE INDEX IX_ProcessedEvent_OccuredAt ON ProcessedEvent (MachineId, OccuredAt);
