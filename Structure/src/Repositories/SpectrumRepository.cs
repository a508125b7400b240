/*
 * Reads and writes rows of the Spectrum table through the query helpers inherited from
 * DataRepository, turning each row into an Item or a Spectrum object. The two untyped list readers
 * always put a placeholder with ID -1 first, and the typed ones do so only for types 1 and 2, so
 * pickers can offer a "not assigned" choice. Single-record lookups return a similar placeholder
 * when no row matches. Node-based lookups join Node, Link and TableName, keeping only links whose
 * child table is named "Spectrum". Each method disposes its DataTable before returning.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Data.OleDb;
using Structure;
using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    /// <summary>
    /// Declares no fields of its own; every method builds its SQL and parameter collection locally
    /// and passes its transaction flag straight to the base class helpers.
    /// </summary>
    class SpectrumRepository : DataRepository
    {
        public SpectrumRepository(DBI dbi)
            : base(dbi)
        {


        }

        /// <summary>
        /// Returns the placeholder Item first, then one Item per row in whatever order the database
        /// yields, since the query has no ORDER BY. For example, two stored rows give a list of
        /// three. The Type column is selected but not read here.
        /// </summary>
        public List<Item> GetSpectrumItems()
        {
            List<Item> sl = new List<Item>();

            // Passes false as the transaction flag.
            DataTable dt = ExecuteDBQuery("SELECT ID, Label, Content, [Type] FROM Spectrum", null, false);

            int count = dt.Rows.Count;

            // The placeholder is added before any row, so index 0 is always the "Not assigned"
            // entry even when the table is empty.
            sl.Add(new Item(-1, "Not assigned", FileResource.NotAssignedIlluminantSpectrum));

            for (int i = 0; i < count; i++)
            {
                // Convert.ToInt32 accepts whichever numeric type the provider returns for ID. The
                // direct string casts below throw InvalidCastException if Label or Content holds
                // DBNull.
                int spectrumId = Convert.ToInt32(dt.Rows[i]["ID"]);
                string spectrumLabel = (string)dt.Rows[i]["Label"];
                string spectrumContent = (string)dt.Rows[i]["Content"];

                sl.Add(new Item(spectrumId, spectrumLabel, spectrumContent));
            }

            // Safe to dispose here because the values have already been copied into ints and
            // strings.
            dt.Dispose();

            return sl;
        }

        /// <summary>
        /// Builds the same list as GetSpectrumItems but as Spectrum objects carrying their type.
        /// The placeholder label here is "NotAssigned", without the space used by the Item version.
        /// </summary>
        public List<Spectrum> GetSpectrumList()
        {
            List<Spectrum> sl = new List<Spectrum>();

            DataTable dt = ExecuteDBQuery("SELECT ID, Label, Content, [Type] FROM Spectrum", null, false);

            int count = dt.Rows.Count;

            sl.Add(new Spectrum(-1, "NotAssigned", FileResource.NotAssignedIlluminantSpectrum));

            for (int i = 0; i < count; i++)
            {
                int spectrumId = Convert.ToInt32(dt.Rows[i]["ID"]);
                string spectrumLabel = (string)dt.Rows[i]["Label"];
                string spectrumContent = (string)dt.Rows[i]["Content"];
                int spectrumType = 0;
                // A NULL Type column maps to 0.
                if (dt.Rows[i]["Type"] != DBNull.Value)
                {
                    spectrumType = Convert.ToInt32(dt.Rows[i]["Type"]);
                }

                sl.Add(new Spectrum(spectrumId, spectrumLabel, spectrumContent, spectrumType));
            }

            dt.Dispose();

            return sl;
        }

        /// <summary>
        /// Fetches only rows with the given type and picks the placeholder by type: 1 uses the
        /// illuminant resource, 2 uses the filter resource, and any other value gets no
        /// placeholder. For example, type 2 with stored labels "B" and "A" yields [NotAssigned, A,
        /// B].
        /// </summary>
        public List<Spectrum> GetSpectrumList(int type)
        {
            List<Spectrum> sl = new List<Spectrum>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            // The name "TypeID" matches the [TypeID:] placeholder in the query text.
            OleDatabaseCommandParameter paraTypeId = new OleDatabaseCommandParameter("TypeID", OleDbType.Integer, type);
            parameters.Add(paraTypeId);

            DataTable dt = ExecuteDBQuery("SELECT ID, Label, Content, [Type] FROM Spectrum WHERE [Type] = [TypeID:]", parameters, false);

            int count = dt.Rows.Count;
            List<Spectrum> specs = new List<Spectrum>();
            int specType = 0;

            if (type == 1)
            {
                sl.Add(new Spectrum(-1, "NotAssigned", FileResource.NotAssignedIlluminantSpectrum));
            }
            else if (type == 2)
            {
                sl.Add(new Spectrum(-1, "NotAssigned", FileResource.NotAssignedFilterSpectrum));
            }

            for (int i = 0; i < count; i++)
            {
                int spectrumId = Convert.ToInt32(dt.Rows[i]["ID"]);
                string spectrumLabel = (string)dt.Rows[i]["Label"];
                string spectrumContent = (string)dt.Rows[i]["Content"];
                if (dt.Rows[0]["Type"] != DBNull.Value)
                {
                    specType = Convert.ToInt32(dt.Rows[i]["Type"]);
                }

                specs.Add(new Spectrum(spectrumId, spectrumLabel, spectrumContent, specType));
            }

            dt.Dispose();

            // Only the database rows are sorted, so the placeholder added earlier stays at the
            // head of the list.
            sl.AddRange(specs.OrderBy(x => x.Label).ToList());

            return sl;
        }

        /// <summary>
        /// Applies the same type filter and placeholder choice as the overload above, but lets the
        /// caller pick the transaction flag. Rows keep database order because there is no sort.
        /// </summary>
        public List<Spectrum> GetSpectrumList(int type, bool transaction)
        {
            List<Spectrum> sl = new List<Spectrum>();

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraTypeId = new OleDatabaseCommandParameter("TypeID", OleDbType.Integer, type);
            parameters.Add(paraTypeId);

            DataTable dt = ExecuteDBQuery("SELECT ID, Label, Content, [Type] FROM Spectrum WHERE [Type] = [TypeID:]", parameters, transaction);

            int count = dt.Rows.Count;

            // These are two separate if statements, but a type cannot be both 1 and 2, so at most
            // one placeholder is added.
            if (type == 1)
            {
                sl.Add(new Spectrum(-1, "NotAssigned", FileResource.NotAssignedIlluminantSpectrum));
            }

            if (type == 2)
            {
                sl.Add(new Spectrum(-1, "NotAssigned", FileResource.NotAssignedFilterSpectrum));
            }

            for (int i = 0; i < count; i++)
            {
                int spectrumId = Convert.ToInt32(dt.Rows[i]["ID"]);
                string spectrumLabel = (string)dt.Rows[i]["Label"];
                string spectrumContent = (string)dt.Rows[i]["Content"];
                int spectrumType = 0;
                if (dt.Rows[0]["Type"] != DBNull.Value)
                {
                    spectrumType = Convert.ToInt32(dt.Rows[i]["Type"]);
                }

                sl.Add(new Spectrum(spectrumId, spectrumLabel, spectrumContent, spectrumType));
            }

            dt.Dispose();

            return sl;
        }


        /// <summary>
        /// Runs outside a transaction by passing false.
        /// </summary>
        public Spectrum GetSpectrum(int id)
        {
            return GetSpectrum(id, false);
        }

        /// <summary>
        /// Reads only the first matching row. When no row has this ID, it returns the illuminant
        /// placeholder with ID -1, whatever kind of spectrum the caller expected.
        /// </summary>
        public Spectrum GetSpectrum(int id, bool transaction)
        {
            Spectrum spec = new Spectrum(-1, "Not Assigned", FileResource.NotAssignedIlluminantSpectrum);

            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("ID", OleDbType.Integer, id);
            parameters.Add(paraId);

            DataTable dt = ExecuteDBQuery("SELECT ID, Label, Content, [Type] FROM Spectrum WHERE ID=[ID:]", parameters, transaction);

            if (dt.Rows.Count > 0)
            {
                int spectrumId = Convert.ToInt32(dt.Rows[0]["ID"]);
                string spectrumLabel = (string)dt.Rows[0]["Label"];
                string spectrumContent = (string)dt.Rows[0]["Content"];

                int spectrumType = 0;
                if (dt.Rows[0]["Type"] != DBNull.Value)
                {
                    spectrumType = Convert.ToInt32(dt.Rows[0]["Type"]);
                }

                spec = new Spectrum(spectrumId, spectrumLabel, spectrumContent, spectrumType);
            }

            dt.Dispose();

            return spec;            


        }

        /// <summary>
        /// Returns the ID of the spectrum linked under the node, or -1 when no link exists.
        /// </summary>
        public int GetSpectrumId(int nodeId)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId);
            parameters.Add(paraId);

            // Link.ParentID is matched to the node, and Link.ChildID to the spectrum.
            // ChildTableNameID must point at the TableName row whose Content is "Spectrum". If
            // several links match, only the first row is used.
            DataTable dt = ExecuteDBQuery("SELECT Spectrum.ID\n" +
            "FROM Spectrum INNER JOIN (TableName INNER JOIN (Node INNER JOIN Link ON Node.ID = Link.ParentID) ON TableName.ID = Link.ChildTableNameID) ON Spectrum.ID = Link.ChildID\n" +
            "WHERE (((TableName.Content)=\"Spectrum\") AND ((Node.ID)=[NodeID:]))", parameters, false);

            int id = -1;

            if (dt.Rows.Count > 0)
            {
                id = Convert.ToInt32(dt.Rows[0]["ID"]);
            }

            dt.Dispose();
            return id;
        }

        public string GetSpectrumContent(int nodeId)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId);
            parameters.Add(paraId);

            DataTable dt = ExecuteDBQuery("SELECT Spectrum.Content\n" +
            "FROM Spectrum INNER JOIN (TableName INNER JOIN (Node INNER JOIN Link ON Node.ID = Link.ParentID) ON TableName.ID = Link.ChildTableNameID) ON Spectrum.ID = Link.ChildID\n" +
            "WHERE (((TableName.Content)=\"Spectrum\") AND ((Node.ID)=[NodeID:]))", parameters, false);

            // Falls back to the illuminant placeholder content when the node has no linked
            // spectrum.
            string specContent = FileResource.NotAssignedIlluminantSpectrum;

            if (dt.Rows.Count > 0)
            {
                specContent = (string)dt.Rows[0]["Content"];
            }

            dt.Dispose();
            return specContent;

        }

        /// <summary>
        /// Same join as the two lookups above, but it returns the whole record. A node with no link
        /// gives a placeholder with ID -1 and the illuminant content.
        /// </summary>
        public Spectrum GetSpectrumByNodeId(int nodeId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("NodeID", OleDbType.Integer, nodeId);
            parameters.Add(paraId);

            DataTable dt = ExecuteDBQuery("SELECT Spectrum.ID, Spectrum.[Label], Spectrum.Content, Spectrum.[Type]\n" +
            "FROM Spectrum INNER JOIN (TableName INNER JOIN (Node INNER JOIN Link ON Node.ID = Link.ParentID) ON TableName.ID = Link.ChildTableNameID) ON Spectrum.ID = Link.ChildID\n" +
            "WHERE (((TableName.Content)=\"Spectrum\") AND ((Node.ID)=[NodeID:]))", parameters, transaction);

            Spectrum specObj = new Spectrum(-1, "Not assigned", FileResource.NotAssignedIlluminantSpectrum);

            if (dt.Rows.Count > 0)
            {
                int spectrumId = Convert.ToInt32(dt.Rows[0]["ID"]);
                string spectrumLabel = (string)dt.Rows[0]["Label"];
                string spectrumContent = (string)dt.Rows[0]["Content"];
                int spectrumType = 0;
                if (dt.Rows[0]["Type"] != DBNull.Value)
                {
                    spectrumType = Convert.ToInt32(dt.Rows[0]["Type"]);
                }

                specObj = new Spectrum(spectrumId, spectrumLabel, spectrumContent, spectrumType);
            }

            dt.Dispose();

            return specObj;
        }

        /// <summary>
        /// Inserts using the caller-supplied ID rather than a generated one. Returns true only when
        /// exactly one row was inserted. There is no try/catch here, so any exception from
        /// ExecuteDBNonQuery reaches the caller.
        /// </summary>
        public bool SaveSpectrum(Spectrum spec, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("SpectrumID", OleDbType.Integer, spec.ID);
            OleDatabaseCommandParameter paraLabel = new OleDatabaseCommandParameter("Label", OleDbType.WChar, spec.Label);
            OleDatabaseCommandParameter paraContent = new OleDatabaseCommandParameter("Content", OleDbType.WChar, spec.Content);
            OleDatabaseCommandParameter paraType = new OleDatabaseCommandParameter("Type", OleDbType.Integer, spec.Type);

            // The parameters are added in the same order their placeholders appear in the INSERT
            // statement.
            parameters.Add(paraId);
            parameters.Add(paraLabel);
            parameters.Add(paraContent);
            parameters.Add(paraType);

            int rowsAffected = ExecuteDBNonQuery("INSERT INTO Spectrum (ID, [Label], Content, [Type]) VALUES ([SpectrumID:], [Label:], [Content:], [Type:])", parameters, transaction);

            if (rowsAffected != 1)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The affected-row count is discarded, so deleting an ID that has no row goes unreported.
        /// </summary>
        public void DeleteSpectrum(int spectrumId, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("SpectrumID", OleDbType.Integer, spectrumId);
            parameters.Add(paraId);

            ExecuteDBNonQuery("DELETE FROM Spectrum WHERE ID=[SpectrumID:]", parameters, transaction);
        }

        /// <summary>
        /// Writes only Label and Content, matched by ID; spec.Type is not sent. Returns false when
        /// the ID matches no row, because zero rows are affected.
        /// </summary>
        public bool UpdateSpectrum(Spectrum spec, bool transaction)
        {
            OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> parameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
            OleDatabaseCommandParameter paraLabel = new OleDatabaseCommandParameter("Label", OleDbType.WChar, spec.Label);
            OleDatabaseCommandParameter paraContent = new OleDatabaseCommandParameter("Content", OleDbType.WChar, spec.Content);
            OleDatabaseCommandParameter paraId = new OleDatabaseCommandParameter("ID", OleDbType.Integer, spec.ID);

            // The order Label, Content, ID follows the order of the placeholders in the UPDATE
            // statement.
            parameters.Add(paraLabel);
            parameters.Add(paraContent);
            parameters.Add(paraId);

            int rowsAffected = ExecuteDBNonQuery("UPDATE Spectrum SET Label=[Label:], [Content]=[Content:] WHERE ID=[ID:]", parameters, transaction);

            if (rowsAffected != 1)
            {
                return false;
            }

            return true;
        }
    }
}
