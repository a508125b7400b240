/*
 * In LampData, sets ZVEI and UtilityFrequency to an empty string wherever the stored value is
 * exactly two double-quote characters. Both updates run in one connection scope.
 */
namespace Structure.FixTools
{
    internal class CleanLampTableFixer : IIssueFixer
    {
        public void FixIssue(string pathToDatabaseToUpdate)
        {
            using (var dbaDbaConnectionScope = new DbaConnectionScope(new DBA(pathToDatabaseToUpdate)))
            {
                // The C# literal '\"\"' reaches SQL as '""'. It matches only a value made of two
                // quote characters.
                var sqlQuery = "UPDATE LampData SET ZVEI = '' WHERE ZVEI = '\"\"'";
                dbaDbaConnectionScope.Dba.ExecuteDBNonQuery(sqlQuery);

                sqlQuery = "UPDATE LampData SET UtilityFrequency = '' WHERE UtilityFrequency = '\"\"'";
                dbaDbaConnectionScope.Dba.ExecuteDBNonQuery(sqlQuery);
            }
        }

        /// <summary>
        /// Version gate against 3.9.0.0.
        /// </summary>
        public bool UpdateRequired()
        {
            return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.9.0.0");
        }
    }
}
