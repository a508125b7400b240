/*
 * Keeps at most one database label, stored as a node of type DatabaseLabel with subtype 77 under
 * the pool. Insert refuses when any label exists, and Update and Delete act on the first label
 * found. Upsert chooses between Insert and Update by whether any label exists. Every call takes
 * its transaction flag explicitly, and reads go straight to the database without caching.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using StructureEnums;

using Dial.Data.OleDatabases;

namespace Structure.Repositories
{
    internal class DatabaseLabelRepository : DataRepository
    {
        public DatabaseLabelRepository(DBI dbi)
            : base(dbi)
        {
        }

        /// <summary>
        /// The GetAll check runs with the same transaction flag as the writes that follow. The new
        /// ID is written onto the argument and also returned.
        /// </summary>
        public Int32 Insert(DatabaseLabel databaseLabel, Boolean transaction)
        {
            if (GetAll(transaction).Any())
            {
                throw new InvalidOperationException("Database contains already a label");
            }

            var repo = Locator.Resolve<StructureRepository>();
            // Subtype 77 must match the value GetAll filters on, or a stored label would not be
            // found again.
            databaseLabel.ID = repo.CreateNewNode(NodeTypes.DatabaseLabel, 77, String.Empty, transaction);

            foreach (var info in databaseLabel.LangDepInfos)
            {
                info.SaveTranslations = true;
            }

            repo.SaveInformationList(databaseLabel, transaction);
            repo.SaveLangDepInfoList(databaseLabel, transaction);
            repo.CreateLinkIfNotExists(TopNode.Pool, TableNames.Product, databaseLabel.ID,
                TableNames.Product, 0, transaction);

            return databaseLabel.ID;
        }

        /// <summary>
        /// Requires the stored label's ID to equal the argument's; for example, a stored 15 and an
        /// argument 16 throw ArgumentException. As with countries, all info links are deleted and
        /// then rewritten from the object.
        /// </summary>
        public void Update(DatabaseLabel databaseLabel, Boolean transaction)
        {
            var oldDBLabel = GetAll(transaction).FirstOrDefault();
            if (oldDBLabel == null)
            {
                throw new InvalidOperationException("Database contains no label to update " );
            }

            if (oldDBLabel.ID != databaseLabel.ID)
            {
                throw new ArgumentException("Label in the database has different ID as the argument");
            }

            var repo = Locator.Resolve<StructureRepository>();
            repo.DeleteAllInfoLinks(databaseLabel.ID, transaction);
            repo.DeleteAllLangDepInfoLinks(databaseLabel.ID, transaction);
            foreach (var info in databaseLabel.LangDepInfos)
            {
                info.SaveTranslations = true;
            }

            repo.SaveInformationList(databaseLabel, transaction);
            repo.SaveLangDepInfoList(databaseLabel, transaction);
            repo.CreateLinkIfNotExists(TopNode.Pool, TableNames.Product, databaseLabel.ID,
                TableNames.Product, 0, transaction);
        }

        /// <summary>
        /// When a label exists, Update still demands matching IDs, so a new label object carrying a
        /// different ID throws instead of replacing the stored label.
        /// </summary>
        public Int32 Upsert(DatabaseLabel databaseLabel, Boolean transaction)
        {
            if (GetAll(transaction).Any())
            {
                Update(databaseLabel, transaction);
                return databaseLabel.ID;
            }
            return Insert(databaseLabel, transaction);
        }

        /// <summary>
        /// Deletes whichever label is found first, because no label is passed in, and throws
        /// InvalidOperationException when there is none.
        /// </summary>
        public void Delete(Boolean useTransaction)
        {
            var dbLabel = GetAll(useTransaction).FirstOrDefault();
            if (dbLabel == null)
            {
                throw new InvalidOperationException("Database contains no label to update ");
            }

            var repo = Locator.Resolve<StructureRepository>();
            repo.DeleteNodeLinks(dbLabel.ID, useTransaction);
            repo.CleanUpDatabase(useTransaction);
        }

        public IEnumerable<DatabaseLabel> GetAll(Boolean transaction)
        {
            var repo = Locator.Resolve<StructureRepository>();
            return repo.GetSubNodes(TopNode.Pool, NodeTypes.DatabaseLabel, 77, transaction).Select(node => GetById(node.Id, transaction));
        }

        /// <summary>
        /// Always builds a new object with both info lists read fresh from the database.
        /// </summary>
        public DatabaseLabel GetById(Int32 nodeId, Boolean transaction)
        {
            var repo = Locator.Resolve<StructureRepository>();

            var label = new DatabaseLabel { ID = nodeId, LangDepInfos = repo.GetLanguageDependentInformationList(nodeId, 0, transaction), Infos = repo.GetInformationList(nodeId, transaction) };
            return label;

        }
    }
}
