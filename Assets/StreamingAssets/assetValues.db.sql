-- Schema of AssetValuesOverride's database (assetValues.db), run by the SQLite kit when the file is first created: no overrides.
CREATE TABLE Overrides ( TypeName TEXT, AssetName TEXT, ParameterName TEXT, ParameterValue TEXT );
