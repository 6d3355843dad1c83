-- DatabaseManager.GetDatabaseInfo, on master (read from Content\ beside the exe): every user database of the instance
-- with its size in MB (data and log files, as sp_spaceused's database_size), read as DBName and UsedSpace.
select d.name as DBName, sum(cast(f.size as float)) * 8 / 1024 as UsedSpace
from sys.databases d
inner join sys.master_files f on f.database_id = d.database_id
where d.database_id > 4
group by d.name
