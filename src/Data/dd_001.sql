-- Download list, built into persistentDataPath/02/00/dd_001.smile (stubs/Server/SmileBuilder.cs).
-- resource_index must equal the "index" the server sends, or the game fetches this list again.
CREATE TABLE master_version (os TEXT, no INTEGER, app_version TEXT, resource_index TEXT);
INSERT INTO master_version VALUES ('android', 1, '1.0.0', '1');

-- genre_download 1 (EnumDownloadGenre.StatusBeforeTips): Title fetches it before player data (201).
-- file_hash is the lowercase hex MD5 of the built md_001.smile; SmileBuilder.BuildAll fills it in.
CREATE TABLE master_download_list (file_id INTEGER PRIMARY KEY, file_path TEXT, file_hash TEXT, flag_download INTEGER, genre_download INTEGER);
INSERT INTO master_download_list VALUES (1, '50/00/md_001', '', 0, 1);
