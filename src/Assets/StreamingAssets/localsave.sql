-- localsave.db (LocalSaveAccess.DB_FILE_NAME) as the build ships it in StreamingAssets: the table only, no rows.
-- LocalSaveAccess.HuntUnitNewParam; image_name is the key UpdateUnitNewData checks before it inserts.
CREATE TABLE hunt_unit_new_list (
	image_name TEXT PRIMARY KEY,
	flag INTEGER
);
