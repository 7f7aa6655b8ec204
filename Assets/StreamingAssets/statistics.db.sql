-- Schema of the game's local database (Statistics.databaseFileName), run by the SQLite kit when the file is first created.
CREATE TABLE GeneralSettings ( Key TEXT PRIMARY KEY, Value TEXT );
CREATE TABLE Config ( Name TEXT PRIMARY KEY, Value TEXT );
CREATE TABLE Decks ( Id INTEGER PRIMARY KEY AUTOINCREMENT, Name TEXT NOT NULL, CharacterId INTEGER NOT NULL, ServerId INTEGER NOT NULL DEFAULT -1, StaticId INTEGER NOT NULL DEFAULT -1, DeckEditId INTEGER NOT NULL DEFAULT 1 );
CREATE TABLE DeckCardLink ( Id INTEGER PRIMARY KEY AUTOINCREMENT, DeckId INTEGER NOT NULL, CardId INTEGER NOT NULL );
