namespace Structure
{
    public class DatabaseStructureUpdater
    {
        public bool UpdateDatabase(string pathToDatabaseToUpdate)
        {
            throw new System.NotImplementedException();
        }
    }
}
