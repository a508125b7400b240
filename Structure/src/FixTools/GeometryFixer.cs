/*
 * Normalises the size columns of Geometry rows by shape ID. For shapes 32 and 4, SizeZ is copied
 * from SizeY or SizeX; for shape 2, SizeX is copied from SizeY; for shape 8, all three sizes are
 * set to one value. The four updates share one transaction that is rolled back and rethrown on
 * failure.
 */
namespace Structure.FixTools;

class GeometryFixer : IIssueFixer
{
	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		var dba = new DBA(pathToDatabaseToUpdate);
		try
		{
			dba.OpenDBConnection();
			dba.BeginTransaction();
			dba.ExecuteDBNonQuery(@"UPDATE Geometry SET Geometry.SizeZ = Geometry.SizeY
                                        WHERE (((Geometry.Shape3DID)=32));", null, true);
			dba.ExecuteDBNonQuery(@"UPDATE Geometry SET Geometry.SizeZ = Geometry.SizeX
                                        WHERE (((Geometry.Shape3DID)=4));", null, true);
			dba.ExecuteDBNonQuery(@"UPDATE Geometry SET Geometry.SizeX = Geometry.SizeY
                                        WHERE (((Geometry.Shape3DID)=2));", null, true);
			// Each SWITCH picks the first positive size among X and Y, falling back to Z. For
			// example, X=0, Y=5, Z=7 gives 5 for all three. The result is the same whether the
			// later SWITCHes see the old SizeX or the one already updated.
			dba.ExecuteDBNonQuery(@"UPDATE Geometry SET
                                        Geometry.SizeX = SWITCH(Geometry.SizeX > 0, Geometry.SizeX, Geometry.SizeY > 0, Geometry.SizeY, true, Geometry.SizeZ),
                                        Geometry.SizeY = SWITCH(Geometry.SizeX > 0, Geometry.SizeX, Geometry.SizeY > 0, Geometry.SizeY, true, Geometry.SizeZ),
                                        Geometry.SizeZ = SWITCH(Geometry.SizeX > 0, Geometry.SizeX, Geometry.SizeY > 0, Geometry.SizeY, true, Geometry.SizeZ)
                                        WHERE (((Geometry.Shape3DID)=8));", null, true);
			dba.EndTransaction();
		}
		catch
		{
			dba.RollBackTransaction();
			throw;
		}
		finally
		{
			dba.CloseDBConnection();
		}
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.11.2.0");
	}

	#endregion
}
