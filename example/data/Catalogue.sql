CREATE TABLE [_DatabaseStatus] ([Property] VARCHAR(255), [Value] VARCHAR(255));
INSERT INTO [_DatabaseStatus] ([Property], [Value]) VALUES ("DBTimestamp", "20240115");
