-- Schema of SerializationManager's database (persistence.db), run by the SQLite kit when the file is first created.
CREATE TABLE Config ( Name TEXT PRIMARY KEY, Value TEXT );
