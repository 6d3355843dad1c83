-- DatabaseService.AnonymizeDatabase, on the database being anonymised: 1 when it holds the [dbo].[File] table
-- (the file contents DeleteFiles empties), else 0; the first value is read as a boolean.
select cast(case when exists (select * from sys.objects where object_id = object_id(N'[dbo].[File]') and type in (N'U')) then 1 else 0 end as bit) as HasFileTable
