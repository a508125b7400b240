/*
 * Fills empty LampData.ColorTemp values from the colour text of each lamp's geometry.
 * GetColorTemperaturesToWrite walks the lamp list, strips unit and prefix text from the first lamp
 * colour, converts a parsable number into a Kelvin value and keeps one value per LampDataID.
 * WriteColorTemperaturesToDatabase then writes them in one transaction. FixIssue must store the
 * path before either helper runs. Read errors go to the shared list, while write errors roll back
 * and are swallowed.
 */
namespace Structure.FixTools;

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

class LampColorTemperatureSetter : IIssueFixer
{
	#region Private DataMembers

	private readonly List<ErrorItem> _errors;
	/// <summary>
	/// Set by FixIssue and read by both private helpers, so they only work after FixIssue has
	/// stored the path.
	/// </summary>
	private string _pathToDatabase;

	#endregion Private DataMembers

	#region Constructor

	public LampColorTemperatureSetter(List<ErrorItem> errors)
	{
		_errors = errors;
	}

	#endregion Constructor

	#region IIssueFixer Implementation

	public void FixIssue(string pathToDatabaseToUpdate)
	{
		if (string.IsNullOrEmpty(pathToDatabaseToUpdate) || !System.IO.File.Exists(pathToDatabaseToUpdate)) return;

		_pathToDatabase = pathToDatabaseToUpdate;
		var colorTemperaturesToWrite = GetColorTemperaturesToWrite();
		WriteColorTemperaturesToDatabase(colorTemperaturesToWrite);
	}

	public bool UpdateRequired()
	{
		return Helper.IsSecondVersionBigger(Helper.LastOpenendWithDmsVersion, "3.8.1.0");
	}
	#endregion IIssueFixer Implementation

	#region Private methods

	private void WriteColorTemperaturesToDatabase(Dictionary<int, int> colorTemperaturesToWrite)
	{
		DBA dba;
		try
		{
			dba = new DBA(_pathToDatabase, false);
		}
		catch
		{
			// If the DBA cannot be created, nothing is written and no error is recorded.
			return;
		}

		try
		{
			dba.OpenDBConnection();
			dba.BeginTransaction();
			foreach (var lampId in colorTemperaturesToWrite.Keys)
			{
				if (colorTemperaturesToWrite.TryGetValue(lampId, out var colorTemperature))
				{
					var sql = $"UPDATE LampData SET ColorTemp = {colorTemperature} WHERE ID={lampId};";
					dba.ExecuteDBNonQuery(sql, null, true);
				}
			}
			dba.EndTransaction();
		}
		catch (Exception)
		{
			// A failed update undoes all earlier ones in the batch; the exception is neither
			// rethrown nor recorded.
			dba.RollBackTransaction();
		}
		finally
		{
			if (dba.State == ConnectionState.Open) dba.CloseDBConnection();
		}
	}

	private Dictionary<int, int> GetColorTemperaturesToWrite()
	{
		DBA dba;

		var result = new Dictionary<int, int>();

		try
		{
			dba = new DBA(_pathToDatabase);
		}
		catch
		{
			return result;
		}

		try
		{
			dba.OpenDBConnection();
			using (var table = dba.GetLampList(0, false, false))
			{
				foreach (DataRow row in table.Rows)
				{
					// Rows without an Id are skipped. Convert.ToInt32 throws on DBNull, so a null
					// LampDataID ends the whole scan and is recorded in the error list.
					if (row["Id"] != DBNull.Value)
					{
						var articleLampId = Convert.ToInt32(row["Id"]);
						var lampDataId = Convert.ToInt32(row["LampDataID"]);
						var currentValueForColorTemperature = string.Empty;

						if (row["ColorTemp"] != DBNull.Value)
						{
							currentValueForColorTemperature = Convert.ToString(row["ColorTemp"]);
						}

						var lampGeometry = dba.GetLampUsingFileCache(articleLampId, 0, false);
						// Only lamps whose ColorTemp is still empty and whose geometry has a
						// non-empty first colour are considered, so existing values are never
						// overwritten.
						if (lampGeometry != null && !string.IsNullOrEmpty(lampGeometry.GetLampColor(0)) &&
							string.IsNullOrEmpty(currentValueForColorTemperature))
						{
							var lampColor = CleanLampColor(lampGeometry.GetLampColor(0));
							if (int.TryParse(lampColor, out var lampColorNumeric))
							{
								var colorTemperatureFromLampColor = GetColorTemperatureFromLampColor(lampColorNumeric);
								// Several article lamps can share one LampDataID; the first usable
								// value is kept and later ones are ignored.
								if (!result.ContainsKey(lampDataId) && colorTemperatureFromLampColor != -1)
								{
									result.Add(lampDataId, colorTemperatureFromLampColor);
								}
							}
						}
					}
				}
			}
		}
		catch (Exception e)
		{
			_errors.Add(new ErrorItem(e, "Exception occured in LampColorTemperatureSetter."));
		}
		finally
		{
			if (dba.State == ConnectionState.Open) dba.CloseDBConnection();
		}

		return result;
	}

	/// <summary>
	/// Values above 1000 are used as they are. Values from 901 to 999 map to (n - 900) * 100, so
	/// 930 becomes 3000. Anything else gives -1, which means skip.
	/// </summary>
	private int GetColorTemperatureFromLampColor(int lampColorNumeric)
	{
		var lampColorResult = -1;
		if (lampColorNumeric > 1000) lampColorResult = lampColorNumeric;
		// Exactly 1000 and exactly 900 fail both tests and stay -1. For example, 865 gives -1, 940
		// gives 4000 and 6500 stays 6500.
		if (lampColorNumeric < 1000 && lampColorNumeric > 900) lampColorResult = (lampColorNumeric - 900) * 100;

		return lampColorResult;
	}

	private string CleanLampColor(string lampColor)
	{
		// Reduces texts such as " 4000K " to "4000" or "ww/930" to "930", so that int.TryParse can
		// read the digits.
		var result = lampColor.Trim();
		result = result.Replace("K", "");
		result = result.Replace("ww/", "");
		result = result.Replace("WW/", "");
		result = result.Replace("k", "");
		result = result.Replace("2700/", "");
		result = result.Replace("3000/", "");
		result = result.Replace("3200/", "");
		result = result.Replace("C", "");
		result = result.Replace("CW", "");
		result = result.Replace("W/", "");

		return result;
	}
	#endregion Private methods
}
