/*
 * Reads and writes file records spread over three tables: Node rows of type 5 (one per file
 * occurrence), FileName rows holding a label, and FileContent rows holding bytes, checksum and
 * category. Writers reuse a content row with the same checksum and a name row with the same label
 * and content ID, so many nodes and names can share one content row. Deleters remove a content row
 * only after a count shows no FileName row still refers to it. Cached readers take metadata from
 * the database and bytes from the checksum-keyed FileContentCache of the resolved
 * RepositoryStorage, whose flags choose each path; info lists go through the resolved
 * StructureRepository.
 */
using Dial.Data.OleDatabases;
using StructureEnums;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;

namespace Structure.Repositories
{
	/// <summary>
	/// The bool transaction parameter is handed on to the base ExecuteDBQuery and ExecuteDBNonQuery
	/// calls; RepositoryStorage and StructureRepository are resolved from Locator inside each
	/// method rather than held in fields.
	/// </summary>
	internal class FileRepository : DataRepository
	{
		/// <summary>
		/// Passes the connection object to DataRepository; this class declares no fields of its
		/// own.
		/// </summary>
		public FileRepository(DBI dbi) : base(dbi)
		{
		}

		/// <summary>
		/// Lists FileName rows linked from nodes of type 5 and subtype 3 through Link rows whose
		/// child table ID is 26, sorted by label. DISTINCT collapses a FileName shared by several
		/// such nodes into one entry, and each Item carries the FileName ID, the label and the
		/// FileContent ID.
		/// </summary>
		public List<Item> GetLDCItems(bool transaction)
		{
			List<Item> list = new List<Item>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5),
				new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, 3),
				new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, 26)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT DISTINCT FileName.ID AS FileNodeID, FileName.Label, FileContent.ID AS FileContentID, FileContent.CheckSum\n            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\n            WHERE (((Node.NodeTypeID)=[NodeTypeID:]) AND ((Node.NodeSubTypeID)=[NodeSubTypeID:]) AND ((Link.ChildTableNameID)=[TableNameID:])) ORDER BY FileName.Label", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					// The FileNodeID column in this query is FileName.ID under an alias, so these
					// Items carry FileName IDs, not node IDs.
					int id = Convert.ToInt32(dt.Rows[i]["FileNodeID"]);
					string label = (string)dt.Rows[i]["Label"];
					int fci = Convert.ToInt32(dt.Rows[i]["FileContentID"]);
					Item item = new Item(id, label, fci);
					list.Add(item);
				}
				return list;
			}
		}

		/// <summary>
		/// Chooses one of three loaders: the content-free list when the storage only feeds the
		/// search table builder, the cache-backed list when the content cache is enabled and not
		/// deactivated, and otherwise a single query returning the bytes inline.
		/// GetFileListUsingCache calls back here only when DeactivateFileCache is true, while this
		/// method takes the cache branch only when it is false, so the two cannot recurse into each
		/// other.
		/// </summary>
		public List<File> GetFileList(int nodeId, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			// Checked before the cache flags, so in search-table-builder mode no bytes are loaded
			// even when the content cache is enabled.
			if (repositoryStorage.ForSearchTableBuilderOnly)
			{
				return GetFileListWithoutContent(nodeId, transaction);
			}
			if (repositoryStorage.UseFileContentCache && !repositoryStorage.DeactivateFileCache)
			{
				return GetFileListUsingCache(nodeId, transaction);
			}
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			List<File> list = new List<File>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("TopNodeID", OleDbType.Integer, nodeId),
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5)
			};
			// The join runs TopNode → NodeLink → file Node (type 5) → Link (child table 26) →
			// FileName → FileContent, so only files attached directly under nodeId through
			// NodeLink appear, one row per linked FileName.
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.Label AS NodeLabel, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum, Node.ID AS FileNodeID\n            FROM (NodeLink INNER JOIN Node AS TopNode ON NodeLink.ParentID = TopNode.ID) INNER JOIN ((Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON NodeLink.ChildID = Node.ID\n            WHERE Link.ChildTableNameID=[FileNameTableID:] AND TopNode.ID=[TopNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					// Here FileNodeID is Node.ID, the file node itself, and becomes the File's ID.
					int id = Convert.ToInt32(dt.Rows[i]["FileNodeID"]);
					int fileNameID = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[i]["FileContentID"]);
					string fileName = (string)dt.Rows[i]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[i]["NodeSubTypeID"]);
					// A category that Convert.ToInt32 cannot convert, such as a DBNull field,
					// lands in the catch and becomes 0; every reader below repeats this pattern.
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[i]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}
					// Direct casts, so BinaryContent and CheckSum must be non-null in the row; a
					// DBNull value cannot be cast to byte[] or string.
					byte[] binaryContent = (byte[])dt.Rows[i]["BinaryContent"];
					string checkSum = (string)dt.Rows[i]["CheckSum"];
					File item = new File();
					item.ID = id;
					item.FileNameID = fileNameID;
					item.FileContentID = fileContentID;
					item.FileName = fileName;
					item.FileCategory = fileCategory;
					item.BinaryContent = binaryContent;
					item.Checksum = checkSum;
					// Node type is set to 5 to match the query filter and the value SaveFile
					// writes into new Node rows.
					item.NodeType = 5;
					item.NodeSubType = nodeSubType;
					// Two more queries per row load Infos and the language-dependent infos (second
					// argument 0) for the file node, so the number of queries grows with the
					// number of files.
					item.Infos = structureRepository.GetInformationList(id, transaction);
					item.LangDepInfos = structureRepository.GetLanguageDependentInformationList(id, 0, transaction);
					File item2 = item;
					list.Add(item2);
				}
				return list;
			}
		}

		/// <summary>
		/// Returns an empty list without querying when nodeID is zero or negative. Otherwise
		/// metadata comes from GetFileListWithoutContent and each file's bytes from
		/// FileContentCache keyed by checksum; FileContent is queried by checksum only on a miss,
		/// and the result is added to the cache. Two files with the same checksum therefore cost at
		/// most one content query.
		/// </summary>
		public List<File> GetFileListUsingCache(int nodeID, bool transaction)
		{
			if (nodeID <= 0)
			{
				return new List<File>();
			}
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			if (!repositoryStorage.DeactivateFileCache)
			{
				List<File> fileList = GetFileListWithoutContent(nodeID, transaction);
				for (int i = 0; i < fileList.Count; i++)
				{
					if (repositoryStorage.FileContentCache.ContainsKey(fileList[i].Checksum))
					{
						fileList[i].BinaryContent = repositoryStorage.FileContentCache.GetItem(fileList[i].Checksum);
						continue;
					}
					// The miss is fetched by checksum rather than FileContentID so that the lookup
					// matches the cache key.
					byte[] fileContent = GetFileContent(fileList[i].Checksum, transaction);
					repositoryStorage.FileContentCache.Add(fileList[i].Checksum, fileContent);
					fileList[i].BinaryContent = fileContent;
				}
				return fileList;
			}
			// With the cache deactivated this falls back to GetFileList, which then takes its
			// plain query branch.
			return GetFileList(nodeID, transaction);
		}

		/// <summary>
		/// Runs the same join as GetFileList without the BinaryContent column. With
		/// UseCatalogueCache the whole list is memoised in ObjectCache under a key built from the
		/// node ID, e.g. node 42 uses filelistwocontent_42; a hit increments ObjectCacheStats[0]
		/// and storing a freshly built list increments ObjectCacheStats[1].
		/// </summary>
		public List<File> GetFileListWithoutContent(int nodeID, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			string key = $"filelistwocontent_{nodeID}";
			// A hit returns the stored list as it was stored for that node ID; nothing in this
			// class removes ObjectCache entries.
			if (repositoryStorage.UseCatalogueCache && repositoryStorage.ObjectCache.TryGetItem(key, out var item))
			{
				List<File> result = (List<File>)item;
				repositoryStorage.ObjectCacheStats[0]++;
				return result;
			}
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			List<File> list = new List<File>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("TopNodeID", OleDbType.Integer, nodeID),
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.Label AS NodeLabel, FileContent.FileCategory, FileContent.CheckSum, Node.ID AS FileNodeID\n            FROM (NodeLink INNER JOIN Node AS TopNode ON NodeLink.ParentID = TopNode.ID) INNER JOIN ((Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON NodeLink.ChildID = Node.ID\n            WHERE Link.ChildTableNameID=[FileNameTableID:] AND TopNode.ID=[TopNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					int id = Convert.ToInt32(dt.Rows[i]["FileNodeID"]);
					int fileNameID = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[i]["FileContentID"]);
					string fileName = (string)dt.Rows[i]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[i]["NodeSubTypeID"]);
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[i]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}

					string checkSum = (string)dt.Rows[i]["CheckSum"];
					File item2 = new File();
					item2.ID = id;
					item2.FileNameID = fileNameID;
					item2.FileContentID = fileContentID;
					item2.FileName = fileName;
					item2.FileCategory = fileCategory;
					item2.Checksum = checkSum;
					item2.NodeType = 5;
					item2.NodeSubType = nodeSubType;
					item2.Infos = structureRepository.GetInformationList(id, transaction);
					File item3 = item2;
					// With LoadFileContentWithoutLdi set, the language-dependent list is not
					// queried, and the list is cached in that shorter form.
					if (!repositoryStorage.LoadFileContentWithoutLdi)
					{
						item3.LangDepInfos = structureRepository.GetLanguageDependentInformationList(id, 0, transaction);
					}
					list.Add(item3);
				}
				if (repositoryStorage.UseCatalogueCache)
				{
					// The built list is stored even when empty, so a node without files is also
					// served from the cache afterwards.
					repositoryStorage.ObjectCache.Add(key, list);
					repositoryStorage.ObjectCacheStats[1]++;
				}
				return list;
			}
		}

		/// <summary>
		/// Makes the files under baseObjectID match fileList in two passes. The first loads the
		/// current files and, for each whose node ID appears in no non-null entry of fileList,
		/// removes its links, info links, language-dependent info links and node, plus the parent
		/// link if present. The second saves each non-null entry that has a FileName and links the
		/// returned node under the parent. New entries carry ID -1, so they never match a stored
		/// file in the first pass.
		/// </summary>
		public void SaveFileList(int baseObjectID, List<File> fileList, bool transaction)
		{
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			foreach (File file in GetFileList(baseObjectID, transaction))
			{
				// Set when the stored file is still present in fileList; the linear scan makes
				// this pass proportional to the product of both list sizes.
				bool flag = false;
				foreach (File file2 in fileList)
				{
					if (file2 != null && file.ID == file2.ID)
					{
						flag = true;
						break;
					}
				}
				if (!flag)
				{
					// Only node-side records are removed here; the FileName and FileContent rows
					// the node pointed to are left in place.
					structureRepository.DeleteLinks(file.ID, transaction);
					structureRepository.DeleteAllInfoLinks(file.ID, transaction);
					structureRepository.DeleteAllLangDepInfoLinks(file.ID, transaction);
					structureRepository.DeleteNode(file.ID, transaction);
					if (structureRepository.CheckLinkInDb(baseObjectID, TableNames.NodeBase, file.ID, TableNames.NodeBase, transaction))
					{
						structureRepository.DeleteLink(baseObjectID, file.ID, TableNames.NodeBase, transaction);
					}
				}
			}
			foreach (File file3 in fileList)
			{
				// Entries without a FileName are skipped, neither saved nor linked to the parent.
				if (file3 != null && file3.FileName != null)
				{
					int nodeID = SaveFile(file3, transaction: true);
					// SaveFile returns the node ID in both its new and existing branches, so the
					// parent link is requested for every saved file.
					structureRepository.CreateLinkIfNotExists(baseObjectID, TableNames.NodeBase, nodeID, TableNames.NodeBase);
				}
			}
		}

		/// <summary>
		/// Stores a file and returns its node ID. ID -1 creates a new Node row; any other ID is
		/// treated as an existing node whose name link and info links are rebuilt. Both branches
		/// reuse a content row with the same checksum and a FileName row with the same label and
		/// content ID, so saving two files named a.png with equal checksums yields one FileContent
		/// row, one FileName row and two nodes. Every INSERT must report exactly one affected row,
		/// otherwise a plain Exception is thrown.
		/// </summary>
		public int SaveFile(File file, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			// The content cache is primed by checksum before any write, so a later cached read can
			// be served from memory; an entry already present for that checksum is left as it is.
			if (!repositoryStorage.DeactivateFileCache && !repositoryStorage.FileContentCache.ContainsKey(file.Checksum))
			{
				repositoryStorage.FileContentCache.Add(file.Checksum, file.BinaryContent);
			}
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			if (file.ID == -1)
			{
				// CheckFileContentInDB gives the first FileContent ID with this checksum or -1;
				// only -1 leads to an insert, so the bytes of a matching row are not rewritten.
				file.FileContentID = CheckFileContentInDB(file, transaction);
				if (file.FileContentID == -1)
				{
					// IDs come from GetNextFreeId per table, and the row is inserted with that
					// explicit ID.
					file.FileContentID = structureRepository.GetNextFreeId("FileContent", transaction);
					var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
					{
						new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileContentID),
						new OleDatabaseCommandParameter("BinaryContent", OleDbType.Binary, file.BinaryContent),
						new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.Checksum),
						new OleDatabaseCommandParameter("FileCategory", OleDbType.Integer, file.FileCategory)
					};
					if (ExecuteDBNonQuery("INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])", oleDatabaseCommandParameters, transaction) != 1)
					{
						throw new Exception();
					}
				}
				// The name lookup uses the resolved content ID, so the same label on different
				// content produces a separate FileName row.
				file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
				if (file.FileNameID == -1)
				{
					file.FileNameID = structureRepository.GetNextFreeId("FileName", transaction);
					// The parameter names only have to match the placeholders of the statement
					// below, where [BinaryContent:] fills Label and [CheckSum:] fills
					// FileContentID.
					var oleDatabaseCommandParameters2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
					{
						new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileNameID),
						new OleDatabaseCommandParameter("BinaryContent", OleDbType.VarWChar, file.FileName),
						new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.FileContentID)
					};
					if (ExecuteDBNonQuery("INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])", oleDatabaseCommandParameters2, transaction) != 1)
					{
						throw new Exception();
					}
				}
				// The Node row holds only the ID, type 5 and the caller's subtype; the FileName is
				// attached through the link created next.
				file.ID = structureRepository.GetNextFreeId("Node", transaction);
				var oleDatabaseCommandParameters3 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("FileNodeID", OleDbType.Integer, file.ID),
					new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5),
					new OleDatabaseCommandParameter("NodeSubTypeID", OleDbType.Integer, file.NodeSubType)
				};
				if (ExecuteDBNonQuery("INSERT INTO Node (ID, NodeTypeID, NodeSubTypeID) VALUES ([FileNodeID:], [NodeTypeID:], [NodeSubTypeID:])", oleDatabaseCommandParameters3, transaction) != 1)
				{
					throw new Exception();
				}
				structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, file.FileNameID, TableNames.FileName);
				// Each language-dependent info is reused when the check finds an equal record and
				// returns its ID; otherwise it is saved under a fresh ID that is written back into
				// the object. In both cases the file node is linked to it.
				foreach (LanguageDependentInformation langDepInfo in file.LangDepInfos)
				{
					int num = structureRepository.CheckLanguageDependentInformationInDB(langDepInfo, transaction);
					if (num == -1)
					{
						int id = structureRepository.GetNextFreeId("LanguageDependentInfo", transaction);
						langDepInfo.ID = id;
						structureRepository.SaveLanguageDependentInformation(langDepInfo);
						structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, langDepInfo.ID, TableNames.LanguageDependentInfos);
					}
					else
					{
						structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, num, TableNames.LanguageDependentInfos);
					}
				}
				// Same reuse-or-insert pattern for Information records, with the fresh ID written
				// back into info.ID.
				foreach (Information info in file.Infos)
				{
					int num2 = structureRepository.CheckInformationInDB(info, transaction);
					if (num2 == -1)
					{
						int id2 = structureRepository.GetNextFreeId("Information", transaction);
						info.ID = id2;
						structureRepository.SaveInformation(info);
						structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, info.ID, TableNames.Information);
					}
					else
					{
						structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, num2, TableNames.Information);
					}
				}
				return file.ID;
			}
			// Existing node: its links with child type 26 are removed before the FileName link is
			// recreated below; the old FileName and FileContent rows themselves are not deleted
			// here.
			structureRepository.DeleteLinkByChildType(file.ID, 26, transaction);
			file.FileContentID = CheckFileContentInDB(file, transaction);
			if (file.FileContentID == -1)
			{
				file.FileContentID = structureRepository.GetNextFreeId("FileContent", transaction);
				var oleDatabaseCommandParameters4 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileContentID),
					new OleDatabaseCommandParameter("BinaryContent", OleDbType.Binary, file.BinaryContent),
					new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.Checksum),
					new OleDatabaseCommandParameter("FileCategory", OleDbType.Integer, file.FileCategory)
				};
				if (ExecuteDBNonQuery("INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])", oleDatabaseCommandParameters4, transaction) != 1)
				{
					throw new Exception();
				}
			}
			file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
			if (file.FileNameID == -1)
			{
				file.FileNameID = structureRepository.GetNextFreeId("FileName", transaction);
				var oleDatabaseCommandParameters5 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileNameID),
					new OleDatabaseCommandParameter("BinaryContent", OleDbType.VarWChar, file.FileName),
					new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.FileContentID)
				};
				if (ExecuteDBNonQuery("INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])", oleDatabaseCommandParameters5, transaction) != 1)
				{
					throw new Exception();
				}
			}
			structureRepository.CreateLinkIfNotExists(file.ID, TableNames.NodeBase, file.FileNameID, TableNames.FileName);
			// The info and language-dependent info links are cleared before the file's current
			// lists are saved again; reversing the order would remove the links just written.
			structureRepository.DeleteAllInfoLinks(file.ID, transaction);
			structureRepository.DeleteAllLangDepInfoLinks(file.ID, transaction);
			structureRepository.SaveLangDepInfoList(file, transaction);
			structureRepository.SaveInformationList(file, transaction);
			return file.ID;
		}

		/// <summary>
		/// Returns the bytes of the FileContent row with this ID, or null when no row exists; a row
		/// whose BinaryContent is DBNull fails the cast.
		/// </summary>
		public byte[] GetFileContent(int fileContentID, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT BinaryContent FROM FileContent WHERE ID = [FileContentID:]", oleDatabaseCommandParameters, transaction);
			byte[] result = null;
			if (dataTable.Rows.Count > 0)
			{
				result = (byte[])dataTable.Rows[0]["BinaryContent"];
			}
			return result;
		}

		/// <summary>
		/// Looks the bytes up by checksum; if several rows share it, the first returned row is
		/// used, and null comes back when none matches.
		/// </summary>
		public byte[] GetFileContent(string checksum, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileCheckSum", OleDbType.VarChar, checksum)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT BinaryContent FROM FileContent WHERE CheckSum = [FileCheckSum:]", oleDatabaseCommandParameters, transaction);
			byte[] result = null;
			if (dataTable.Rows.Count > 0)
			{
				result = (byte[])dataTable.Rows[0]["BinaryContent"];
			}
			return result;
		}

		/// <summary>
		/// Reads the separate ReducedImageFileContent column that SaveReducedImageFileContent
		/// writes; null when no row has this checksum.
		/// </summary>
		public byte[] GetReducedFileContent(string checksum, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileCheckSum", OleDbType.VarChar, checksum)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT ReducedImageFileContent FROM FileContent WHERE CheckSum = [FileCheckSum:]", oleDatabaseCommandParameters, transaction);
			byte[] result = null;
			if (dataTable.Rows.Count > 0)
			{
				result = (byte[])dataTable.Rows[0]["ReducedImageFileContent"];
			}
			return result;
		}

		/// <summary>
		/// Resolves the checksum for the content ID and defers to the checksum overload, so cache
		/// entries are keyed by checksum only. Returns null for an unknown ID; with the cache
		/// deactivated it reads the bytes directly by ID instead.
		/// </summary>
		public byte[] GetFileContentUsingFileCache(int fileContentID, bool transaction)
		{
			if (Locator.Resolve<RepositoryStorage>().DeactivateFileCache)
			{
				return GetFileContent(fileContentID, transaction);
			}
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
			oleDatabaseCommandParameters.Add(new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID));
			using (DataTable dataTable = ExecuteDBQuery("SELECT CheckSum FROM FileContent WHERE ID = [FileContentID:]", oleDatabaseCommandParameters, transaction))
			{
				if (dataTable.Rows.Count > 0)
				{
					string checksum = Convert.ToString(dataTable.Rows[0]["CheckSum"]);
					return GetFileContentUsingFileCache(checksum, transaction);
				}
				return null;
			}
		}

		/// <summary>
		/// Cache-aside read: a cached entry is returned directly, otherwise the bytes are queried
		/// by checksum and added to the cache before being returned.
		/// </summary>
		public byte[] GetFileContentUsingFileCache(string checksum, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			if (repositoryStorage.DeactivateFileCache)
			{
				return GetFileContent(checksum, transaction);
			}
			if (repositoryStorage.FileContentCache.ContainsKey(checksum))
			{
				return repositoryStorage.FileContentCache.GetItem(checksum);
			}
			byte[] fileContent = GetFileContent(checksum, transaction);
			repositoryStorage.FileContentCache.Add(checksum, fileContent);
			return fileContent;
		}

		/// <summary>
		/// Returns the first FileContent ID whose checksum equals the file's, or -1. Only checksums
		/// are compared, never the bytes, so equal checksums mean shared content for every writer
		/// in this class.
		/// </summary>
		public int CheckFileContentInDB(File file, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.Checksum)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT ID FROM FileContent WHERE CheckSum=[CheckSum:]", oleDatabaseCommandParameters, transaction);
			if (dataTable.Rows.Count > 0)
			{
				return Convert.ToInt32(dataTable.Rows[0]["ID"]);
			}
			return -1;
		}

		/// <summary>
		/// Returns the raw table of type 5 nodes under the parent, ordered by NodeLink.SortNo; the
		/// caller owns the DataTable and disposes it.
		/// </summary>
		public DataTable GetFileNodesWithSortNo(int parentNodeID, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentNodeID),
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5)
			};
			return ExecuteDBQuery("SELECT NodeLink.SortNo, FileNode.ID AS FileNodeID, FileNode.NodeSubTypeID\n            FROM (Node AS ParentNode INNER JOIN NodeLink ON ParentNode.ID = NodeLink.ParentID) INNER JOIN Node AS FileNode ON NodeLink.ChildID = FileNode.ID\n            WHERE ParentNode.ID=[ParentNodeID:] AND FileNode.NodeTypeID=[NodeTypeID:] ORDER BY NodeLink.SortNo", oleDatabaseCommandParameters, transaction);
		}

		/// <summary>
		/// Returns the IDs of type 5 nodes directly under parentID through NodeLink, in the order
		/// the database returns them. The ID is unboxed with a direct (int) cast, so the column
		/// must arrive as Int32.
		/// </summary>
		public List<int> GetFileNodeIDList(int parentID, bool transaction)
		{
			List<int> list = new List<int>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentID),
				new OleDatabaseCommandParameter("FileNodeTypeID", OleDbType.Integer, 5)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT Node.ID\n            FROM Node INNER JOIN NodeLink ON Node.ID = NodeLink.ChildID\n            WHERE NodeLink.ParentID=[ParentNodeID:] AND Node.NodeTypeID=[FileNodeTypeID:]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					list.Add((int)dt.Rows[i]["ID"]);
				}
				return list;
			}
		}

		/// <summary>
		/// Like GetFileList but pairs each file with the SortNo of its NodeLink row, and reaches
		/// FileName through Link.ParentID = FileNode.ID. The query has no ORDER BY, so callers that
		/// need the order sort by SortNo themselves.
		/// </summary>
		public List<NumberedObject> GetFileListWithSortNo(int parentNodeID, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			List<NumberedObject> list = new List<NumberedObject>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNodeTypeID", OleDbType.Integer, 5),
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentNodeID)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum, FileNode.NodeSubTypeID, FileNode.Label AS NodeLabel, NodeLink.SortNo, FileNode.ID AS FileNodeID\n            FROM (NodeLink INNER JOIN (Node AS FileNode INNER JOIN (Link INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON FileNode.ID = Link.ParentID) ON NodeLink.ChildID = FileNode.ID) INNER JOIN Node AS ParentNode ON NodeLink.ParentID = ParentNode.ID\n            WHERE FileNode.NodeTypeID=[FileNodeTypeID:] AND Link.ChildTableNameID=[FileNameTableID:] AND ParentNode.ID=[ParentNodeID:]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					int sort = Convert.ToInt32(dt.Rows[i]["SortNo"]);
					int id = Convert.ToInt32(dt.Rows[i]["FileNodeID"]);
					int fileNameID = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[i]["FileContentID"]);
					string fileName = (string)dt.Rows[i]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[i]["NodeSubTypeID"]);
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[i]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}

					// Bytes are skipped only in search-table-builder mode; the column is still
					// part of the query.
					byte[] binaryContent = null;
					if (!repositoryStorage.ForSearchTableBuilderOnly)
					{
						binaryContent = (byte[])dt.Rows[i]["BinaryContent"];
					}
					string checkSum = (string)dt.Rows[i]["CheckSum"];
					File file = new File();
					file.FileNameID = fileNameID;
					file.FileContentID = fileContentID;
					file.FileName = fileName;
					file.FileCategory = fileCategory;
					file.BinaryContent = binaryContent;
					file.Checksum = checkSum;
					file.ID = id;
					file.NodeType = 5;
					file.NodeSubType = nodeSubType;
					File file2 = file;
					file2.Infos = structureRepository.GetInformationList(file2.ID, transaction);
					file2.LangDepInfos = structureRepository.GetLanguageDependentInformationList(file2.ID, 0, transaction);
					NumberedObject numberedObject = new NumberedObject();
					numberedObject.SortNo = sort;
					numberedObject.Content = file2;
					NumberedObject item = numberedObject;
					list.Add(item);
				}
				return list;
			}
		}

		/// <summary>
		/// With the cache active this takes the incomplete list (no bytes, no language-dependent
		/// infos) and fills bytes from the checksum cache, querying and caching only misses. With
		/// the cache deactivated it returns the full list, so only that branch carries
		/// LangDepInfos.
		/// </summary>
		public List<NumberedObject> GetFileListWithSortNoUsingCache(int parentNodeID, bool transaction)
		{
			List<NumberedObject> list;
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			if (!repositoryStorage.DeactivateFileCache)
			{
				list = GetIncompleteFileListWithSortNo(parentNodeID, transaction);
				for (int i = 0; i < list.Count; i++)
				{
					// Content is cast back to File; GetIncompleteFileListWithSortNo only puts File
					// objects into it.
					if (repositoryStorage.FileContentCache.ContainsKey(((File)list[i].Content).Checksum))
					{
						((File)list[i].Content).BinaryContent = repositoryStorage.FileContentCache.GetItem(((File)list[i].Content).Checksum);
						continue;
					}
					((File)list[i].Content).BinaryContent = GetFileContent(((File)list[i].Content).Checksum, transaction);
					repositoryStorage.FileContentCache.Add(((File)list[i].Content).Checksum, ((File)list[i].Content).BinaryContent);
				}
			}
			else
			{
				list = GetFileListWithSortNo(parentNodeID, transaction);
			}
			return list;
		}

		/// <summary>
		/// Same query as GetFileListWithSortNo without BinaryContent; BinaryContent is set to null
		/// and only Infos is loaded, LangDepInfos keeping whatever File starts with.
		/// </summary>
		public List<NumberedObject> GetIncompleteFileListWithSortNo(int parentNodeID, bool transaction)
		{
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			List<NumberedObject> list = new List<NumberedObject>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNodeTypeID", OleDbType.Integer, 5),
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("ParentNodeID", OleDbType.Integer, parentNodeID)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.CheckSum, FileNode.NodeSubTypeID, FileNode.Label AS NodeLabel, NodeLink.SortNo, FileNode.ID AS FileNodeID\n            FROM (NodeLink INNER JOIN (Node AS FileNode INNER JOIN (Link INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID) ON FileNode.ID = Link.ParentID) ON NodeLink.ChildID = FileNode.ID) INNER JOIN Node AS ParentNode ON NodeLink.ParentID = ParentNode.ID\n            WHERE FileNode.NodeTypeID=[FileNodeTypeID:] AND Link.ChildTableNameID=[FileNameTableID:] AND ParentNode.ID=[ParentNodeID:]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					int sort = Convert.ToInt32(dt.Rows[i]["SortNo"]);
					int id = Convert.ToInt32(dt.Rows[i]["FileNodeID"]);
					int fileNameID = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[i]["FileContentID"]);
					string fileName = (string)dt.Rows[i]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[i]["NodeSubTypeID"]);
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[i]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}

					byte[] binaryContent = null;
					string checkSum = (string)dt.Rows[i]["CheckSum"];
					File file = new File();
					file.FileNameID = fileNameID;
					file.FileContentID = fileContentID;
					file.FileName = fileName;
					file.FileCategory = fileCategory;
					file.BinaryContent = binaryContent;
					file.Checksum = checkSum;
					file.ID = id;
					file.NodeType = 5;
					file.NodeSubType = nodeSubType;
					File file2 = file;
					file2.Infos = structureRepository.GetInformationList(file2.ID, transaction);
					NumberedObject numberedObject = new NumberedObject();
					numberedObject.SortNo = sort;
					numberedObject.Content = file2;
					NumberedObject item = numberedObject;
					list.Add(item);
				}
				return list;
			}
		}

		/// <summary>
		/// Loads one file node with its bytes and Infos, or returns null when the node is not type
		/// 5 or has no link with child table 26 to a FileName. LangDepInfos is not loaded here, and
		/// if several name links exist only the first row is used.
		/// </summary>
		public File GetFile(int fileNodeID, bool transaction)
		{
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			File result = null;
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("FileNodeID", OleDbType.Integer, fileNodeID),
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.[Label] AS NodeLabel, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum\n            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\n            WHERE Link.ChildTableNameID=[FileNameTableID:] AND Node.ID=[FileNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", oleDatabaseCommandParameters, transaction))
			{
				if (dt.Rows.Count > 0)
				{
					int fileNameID = Convert.ToInt32(dt.Rows[0]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[0]["FileContentID"]);
					string fileName = (string)dt.Rows[0]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[0]["NodeSubTypeID"]);
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[0]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}
					byte[] binaryContent = (byte[])dt.Rows[0]["BinaryContent"];
					string checkSum = (string)dt.Rows[0]["CheckSum"];
					File file = new File();
					file.FileNameID = fileNameID;
					file.FileContentID = fileContentID;
					file.FileName = fileName;
					file.FileCategory = fileCategory;
					file.BinaryContent = binaryContent;
					file.Checksum = checkSum;
					file.ID = fileNodeID;
					file.NodeType = 5;
					file.NodeSubType = nodeSubType;
					file.Infos = structureRepository.GetInformationList(fileNodeID, transaction);
					result = file;
				}
				return result;
			}
		}

		/// <summary>
		/// With usingCache set and the cache active, metadata comes from GetFileWithoutContent and
		/// the bytes from the checksum cache, fetched and cached on a miss; every other combination
		/// uses the two-argument GetFile.
		/// </summary>
		public File GetFile(int fileNodeID, bool usingCache, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			if (usingCache)
			{
				File file;
				if (!repositoryStorage.DeactivateFileCache)
				{
					file = GetFileWithoutContent(fileNodeID, transaction);
					// The cache key is the checksum, so a file sharing bytes with one read earlier
					// is served from memory.
					if (repositoryStorage.FileContentCache.ContainsKey(file.Checksum))
					{
						file.BinaryContent = repositoryStorage.FileContentCache.GetItem(file.Checksum);
					}
					else
					{
						file.BinaryContent = GetFileContent(file.Checksum, transaction);
						repositoryStorage.FileContentCache.Add(file.Checksum, file.BinaryContent);
					}
				}
				else
				{
					file = GetFile(fileNodeID, transaction);
				}
				return file;
			}
			return GetFile(fileNodeID, transaction);
		}

		/// <summary>
		/// Returns the file's metadata with BinaryContent replaced by the reduced image bytes,
		/// looked up by checksum; these bytes bypass FileContentCache entirely.
		/// </summary>
		public File GetReducedImageFile(int fileNodeId, bool usingCache, bool transaction)
		{
			File fileWithoutContent = GetFileWithoutContent(fileNodeId, transaction);
			fileWithoutContent.BinaryContent = GetReducedFileContent(fileWithoutContent.Checksum, transaction);
			return fileWithoutContent;
		}

		/// <summary>
		/// Same lookup as the two-argument GetFile without the BinaryContent column; BinaryContent
		/// is set to null and null is returned when no matching row exists.
		/// </summary>
		public File GetFileWithoutContent(int fileNodeID, bool transaction)
		{
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			File result = null;
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26),
				new OleDatabaseCommandParameter("FileNodeID", OleDbType.Integer, fileNodeID),
				new OleDatabaseCommandParameter("NodeTypeID", OleDbType.Integer, 5)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, Node.NodeSubTypeID, Node.[Label] AS NodeLabel, FileContent.FileCategory, FileContent.CheckSum\n            FROM (Link INNER JOIN Node ON Link.ParentID = Node.ID) INNER JOIN (FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID) ON Link.ChildID = FileName.ID\n            WHERE Link.ChildTableNameID=[FileNameTableID:] AND Node.ID=[FileNodeID:] AND Node.NodeTypeID=[NodeTypeID:]", oleDatabaseCommandParameters, transaction))
			{
				if (dt.Rows.Count > 0)
				{
					int fileNameID = Convert.ToInt32(dt.Rows[0]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[0]["FileContentID"]);
					string fileName = (string)dt.Rows[0]["Label"];
					int nodeSubType = Convert.ToInt32(dt.Rows[0]["NodeSubTypeID"]);
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[0]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}

					string checkSum = (string)dt.Rows[0]["CheckSum"];
					File file = new File();
					file.FileNameID = fileNameID;
					file.FileContentID = fileContentID;
					file.FileName = fileName;
					file.FileCategory = fileCategory;
					file.BinaryContent = null;
					file.Checksum = checkSum;
					file.ID = fileNodeID;
					file.NodeType = 5;
					file.NodeSubType = nodeSubType;
					file.Infos = structureRepository.GetInformationList(fileNodeID, transaction);
					result = file;
				}
				return result;
			}
		}

		/// <summary>
		/// Builds an unsaved File from an existing FileName row. ID -1 makes SaveFile create a new
		/// Node for it, while its label and checksum let SaveFile's lookups find the existing
		/// content and name rows again. The subtype comes from the caller, Infos and LangDepInfos
		/// are not set, and null is returned for an unknown FileName ID.
		/// </summary>
		public File GetNewFileNodeByFileNameID(int fileNameID, NodeSubTypes nodeSubType, bool transaction)
		{
			File result = null;
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameID:", OleDbType.Integer, fileNameID)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT FileName.ID AS FileNameID, FileName.[Label], FileContent.ID AS FileContentID, FileContent.FileCategory, FileContent.BinaryContent, FileContent.CheckSum\n            FROM FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID\n            WHERE FileName.ID = [FileNameID:]", oleDatabaseCommandParameters, transaction))
			{
				if (dt.Rows.Count > 0)
				{
					int fileNameID2 = Convert.ToInt32(dt.Rows[0]["FileNameID"]);
					int fileContentID = Convert.ToInt32(dt.Rows[0]["FileContentID"]);
					string fileName = (string)dt.Rows[0]["Label"];
					int fileCategory;
					try
					{
						fileCategory = Convert.ToInt32(dt.Rows[0]["FileCategory"]);
					}
					catch
					{
						fileCategory = 0;
					}
					byte[] binaryContent = (byte[])dt.Rows[0]["BinaryContent"];
					string checkSum = (string)dt.Rows[0]["CheckSum"];
					File file = new File();
					file.FileNameID = fileNameID2;
					file.FileContentID = fileContentID;
					file.FileName = fileName;
					file.FileCategory = fileCategory;
					file.BinaryContent = binaryContent;
					file.Checksum = checkSum;
					file.ID = -1;
					file.NodeType = 5;
					file.NodeSubType = (int)nodeSubType;
					result = file;
				}
				return result;
			}
		}

		/// <summary>
		/// Returns the ID of the FileName matching both label and content ID, or -1; the first row
		/// is used if several match.
		/// </summary>
		public int GetFileNameID(string fileName, int fileContentID, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileName", OleDbType.VarWChar, fileName),
				new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT FileName.ID AS FileNameID\n            FROM FileName INNER JOIN FileContent ON FileName.FileContentID = FileContent.ID\n            WHERE (((FileName.Label)=[FileName:]) AND ((FileContent.ID)=[FileContentID:]))", oleDatabaseCommandParameters, transaction);
			if (dataTable.Rows.Count > 0)
			{
				return Convert.ToInt32(dataTable.Rows[0]["FileNameID"]);
			}
			return -1;
		}

		/// <summary>
		/// Returns every FileName with its content ID, category and one checksum, ordered by
		/// category then label, plus an added Used column counting the Link rows with child table
		/// 26 that point at it. A FileName with ID 12 referenced by three such links gets Used 3;
		/// one with no links gets 0. The first table is returned undisposed, so the caller owns it.
		/// </summary>
		public DataTable GetFileTable(bool transaction)
		{
			// First() picks one checksum per group; grouping on the FileName and content columns
			// yields one row per FileName.
			string cmdText = "SELECT FileName.ID AS FileNameID, FileName.Label, FileContent.ID AS FileContentID, FileContent.FileCategory, First(FileContent.CheckSum) AS CheckSum\n                                FROM FileContent INNER JOIN FileName ON FileContent.ID = FileName.FileContentID\n                                GROUP BY FileName.ID, FileName.Label, FileContent.ID, FileContent.FileCategory\n                                ORDER BY FileContent.FileCategory, FileName.Label;\n                                ";
			OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter> oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
			DataTable dataTable = ExecuteDBQuery(cmdText, oleDatabaseCommandParameters, transaction);
			// Counts link rows per child ID, kept by HAVING only for child table 26.
			cmdText = "SELECT Link.ChildID, Count(Link.ChildID) AS Used FROM Link\n            GROUP BY Link.ChildID, Link.ChildTableNameID\n            HAVING Link.ChildTableNameID=[FileNameTableID:]";
			oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
			oleDatabaseCommandParameters.Add(new OleDatabaseCommandParameter("FileNameTableID", OleDbType.Integer, 26));
			using (DataTable dataTable2 = ExecuteDBQuery(cmdText, oleDatabaseCommandParameters, transaction))
			{
				dataTable.Columns.Add("Used", typeof(int));
				int count = dataTable.Rows.Count;
				// Each FileName row is compared against every count row, so the work grows with
				// the product of both row counts.
				for (int i = 0; i < count; i++)
				{
					bool flag = false;
					int count2 = dataTable2.Rows.Count;
					for (int j = 0; j < count2; j++)
					{
						if (Convert.ToUInt32(dataTable2.Rows[j]["ChildID"]) == Convert.ToUInt32(dataTable.Rows[i]["FileNameID"]))
						{
							dataTable.Rows[i]["Used"] = Convert.ToUInt32(dataTable2.Rows[j]["Used"]);
							flag = true;
							break;
						}
					}
					if (!flag)
					{
						// The added column starts as DBNull in existing rows, so FileNames without
						// any link row are set to 0 explicitly.
						dataTable.Rows[i]["Used"] = 0;
					}
				}
				return dataTable;
			}
		}

		/// <summary>
		/// Writes FileContent and FileName rows without touching any Node. With update false it
		/// reuses or inserts content by checksum and a name by label plus content ID, then returns
		/// the FileName ID. With update true it also moves links from the old FileName ID to the
		/// new one, deletes the old FileName row and deletes the old content row once no FileName
		/// uses it; if nothing changed it rolls back and returns -2.
		/// </summary>
		public int SaveFileWithoutNode(File file, bool update, bool transaction)
		{
			RepositoryStorage repositoryStorage = Locator.Resolve<RepositoryStorage>();
			StructureRepository structureRepository = Locator.Resolve<StructureRepository>();
			if (!repositoryStorage.DeactivateFileCache && !repositoryStorage.FileContentCache.ContainsKey(file.Checksum))
			{
				repositoryStorage.FileContentCache.Add(file.Checksum, file.BinaryContent);
			}
			if (!update)
			{
				file.FileContentID = CheckFileContentInDB(file, transaction);
				if (file.FileContentID == -1)
				{
					file.FileContentID = structureRepository.GetNextFreeId("FileContent", transaction);
					var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
					{
						new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileContentID),
						new OleDatabaseCommandParameter("BinaryContent", OleDbType.Binary, file.BinaryContent),
						new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.Checksum),
						new OleDatabaseCommandParameter("FileCategory", OleDbType.Integer, file.FileCategory)
					};
					if (ExecuteDBNonQuery("INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])", oleDatabaseCommandParameters, transaction) != 1)
					{
						throw new Exception();
					}
				}
				file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
				if (file.FileNameID == -1)
				{
					file.FileNameID = structureRepository.GetNextFreeId("FileName", transaction);
					var oleDatabaseCommandParameters2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
					{
						new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileNameID),
						new OleDatabaseCommandParameter("BinaryContent", OleDbType.VarWChar, file.FileName),
						new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.FileContentID)
					};
					if (ExecuteDBNonQuery("INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])", oleDatabaseCommandParameters2, transaction) != 1)
					{
						throw new Exception();
					}
				}
				return file.FileNameID;
			}
			// The old IDs are saved before the lookups overwrite them on the file object; both are
			// needed to repoint links and to clean up afterwards.
			int fileContentID = file.FileContentID;
			file.FileContentID = CheckFileContentInDB(file, transaction);
			string cmdText;
			if (file.FileContentID == -1)
			{
				file.FileContentID = structureRepository.GetNextFreeId("FileContent", transaction);
				cmdText = "INSERT INTO FileContent (ID, BinaryContent, CheckSum, FileCategory) VALUES ([ID:], [BinaryContent:], [CheckSum:], [FileCategory:])";
				var oleDatabaseCommandParameters3 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileContentID),
					new OleDatabaseCommandParameter("BinaryContent", OleDbType.Binary, file.BinaryContent),
					new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.Checksum),
					new OleDatabaseCommandParameter("FileCategory", OleDbType.Integer, file.FileCategory)
				};
				if (ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters3, transaction) != 1)
				{
					throw new Exception();
				}
			}
			int fileNameID = file.FileNameID;
			file.FileNameID = GetFileNameID(file.FileName, file.FileContentID, transaction);
			// When label and checksum resolve to the same IDs as before, e.g. old 12/7 and new
			// 12/7, the transaction is rolled back and -2 tells the caller that no update was
			// made.
			if (file.FileNameID == fileNameID && file.FileContentID == fileContentID)
			{
				RollBackTransaction();
				return -2;
			}
			if (file.FileNameID == -1)
			{
				file.FileNameID = structureRepository.GetNextFreeId("FileName", transaction);
				cmdText = "INSERT INTO FileName (ID, Label, FileContentID) VALUES ([ID:], [BinaryContent:], [CheckSum:])";
				var oleDatabaseCommandParameters4 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("ID", OleDbType.Integer, file.FileNameID),
					new OleDatabaseCommandParameter("BinaryContent", OleDbType.VarWChar, file.FileName),
					new OleDatabaseCommandParameter("CheckSum", OleDbType.VarWChar, file.FileContentID)
				};
				if (ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters4, transaction) != 1)
				{
					throw new Exception();
				}
			}
			// Only when the file had a FileName before: every Link with child table 26 that
			// pointed at the old FileName is redirected to the new one, then the old FileName row
			// is deleted. Neither statement's affected-row count is checked, so zero links is
			// accepted.
			if (fileNameID != -1)
			{
				cmdText = "UPDATE Link SET ChildID=[NewChildID:] WHERE ChildTableNameID=[ChildTableNameID:] AND ChildID=[ChildID:]";
				var oleDatabaseCommandParameters5 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("NewChildID", OleDbType.Integer, file.FileNameID),
					new OleDatabaseCommandParameter("ChildTableNameID", OleDbType.Integer, 26),
					new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, fileNameID)
				};
				ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters5, transaction);
				cmdText = "DELETE FileName.* FROM FileName WHERE ID=[OldFileNameID:]";
				var oleDatabaseCommandParameters6 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("OldFileNameID", OleDbType.Integer, fileNameID)
				};
				ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters6, transaction);
			}
			// The LEFT JOIN count is 0 when no FileName row still references the old content, and
			// only then is the content row deleted; num starts at 1 so a missing content row
			// deletes nothing. Old content 7 used only by the removed name counts 0 and is
			// deleted; if another name still points to 7 it counts 1 and stays.
			if (fileContentID != -1)
			{
				int num = 1;
				cmdText = "SELECT FileContent.ID, Count(FileName.ID) AS Used FROM FileContent LEFT JOIN FileName ON FileContent.ID = FileName.FileContentID\n                    GROUP BY FileContent.ID HAVING FileContent.ID=[FileContentID:]";
				var oleDatabaseCommandParameters7 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
				oleDatabaseCommandParameters7.Add(new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID));
				using (DataTable dataTable = ExecuteDBQuery(cmdText, oleDatabaseCommandParameters7, transaction))
				{
					if (dataTable.Rows.Count > 0)
					{
						num = Convert.ToInt32(dataTable.Rows[0]["Used"]);
					}
					if (num == 0)
					{
						cmdText = "DELETE FileContent.* FROM FileContent WHERE FileContent.ID=[FileContentID:]";
						var oleDatabaseCommandParameters8 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
						{
							new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID)
						};
						if (ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters8, transaction) != 1)
						{
							throw new Exception();
						}
					}
				}
			}
			return file.FileNameID;
		}

		/// <summary>
		/// Deletes one FileName row, optionally the Link rows with child table 26 that point at it,
		/// and then its FileContent row if no other FileName references it. For an unknown FileName
		/// ID the content ID stays -1, the count query finds no row, the count keeps its start
		/// value 1 and no content is deleted.
		/// </summary>
		public void DeleteFile(int fileNameID, bool withTopLinks, bool transaction)
		{
			int num = -1;
			string cmdText = "SELECT FileName.FileContentID FROM FileName WHERE FileName.ID=[FileNameID:]";
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameID", OleDbType.Integer, fileNameID)
			};
			using DataTable dataTable = ExecuteDBQuery(cmdText, oleDatabaseCommandParameters, transaction);
			if (dataTable.Rows.Count > 0)
			{
				num = Convert.ToInt32(dataTable.Rows[0]["FileContentID"]);
			}
			// The name row is deleted before the count below; otherwise it would still count as a
			// user of its own content.
			cmdText = "DELETE FileName.* FROM FileName WHERE FileName.ID=[FileNameID:]";
			var oleDatabaseCommandParameters2 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameID", OleDbType.Integer, fileNameID)
			};
			ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters2, transaction);
			// With withTopLinks false, links that point at the removed FileName ID are left in
			// place.
			if (withTopLinks)
			{
				cmdText = "DELETE FROM Link WHERE ChildID=[ChildID:] AND ChildTableNameID=[TableNameID:]";
				var oleDatabaseCommandParameters3 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("ChildID", OleDbType.Integer, fileNameID),
					new OleDatabaseCommandParameter("TableNameID", OleDbType.Integer, 26)
				};
				ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters3, transaction);
			}
			int num2 = 1;
			cmdText = "SELECT FileContent.ID, Count(FileName.ID) AS Used FROM FileContent LEFT JOIN FileName ON FileContent.ID = FileName.FileContentID\n                GROUP BY FileContent.ID HAVING FileContent.ID=[FileContentID:]";
			var oleDatabaseCommandParameters4 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, num)
			};
			using DataTable dataTable2 = ExecuteDBQuery(cmdText, oleDatabaseCommandParameters4, transaction);
			if (dataTable2.Rows.Count > 0)
			{
				num2 = Convert.ToInt32(dataTable2.Rows[0]["Used"]);
			}
			if (num2 == 0)
			{
				cmdText = "DELETE FileContent.* FROM FileContent WHERE FileContent.ID=[FileContentID:]";
				var oleDatabaseCommandParameters5 = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
				{
					new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, num)
				};
				// Deleting the unreferenced content row must affect exactly one row, otherwise a
				// plain Exception is thrown.
				if (ExecuteDBNonQuery(cmdText, oleDatabaseCommandParameters5, transaction) != 1)
				{
					throw new Exception();
				}
			}
		}

#pragma warning disable CA1416 // Validate platform compatibility http://go.microsoft.com/fwlink/?linkid=809663
		/// <summary>
		/// Decodes the stored bytes with System.Drawing and returns null for an unknown ID. The
		/// stream is left open for the life of the returned image, because images decoded from a
		/// stream may still read from it later.
		/// </summary>
		public Image GetPicture(int fileContentID, bool transaction)
		{
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID)
			};
			using DataTable dataTable = ExecuteDBQuery("SELECT BinaryContent FROM FileContent WHERE ID=[FileContentID:]", oleDatabaseCommandParameters, transaction);
			byte[] buffer;
			if (dataTable.Rows.Count > 0)
			{
				buffer = (byte[])dataTable.Rows[0]["BinaryContent"];
			}
			else
			{
				return null;
			}
			MemoryStream stream = new MemoryStream(buffer);
			// Image.FromStream throws an ArgumentException when the bytes are not in a format
			// System.Drawing can decode.
			return Image.FromStream(stream);
		}

		/// <summary>
		/// Lists FileName entries whose content has category value 1, ordered by label; each Item
		/// holds the FileName ID, the label and the content ID. GetFileItemList runs the same query
		/// for any category.
		/// </summary>
		public List<Item> GetPictureList(bool transaction)
		{
			List<Item> list = new List<Item>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FC", OleDbType.Integer, 1)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT [FileName].[Label], [FileName].[ID] AS [FileNameID], [FileContent].[ID] AS [FCID] FROM [FileName] INNER JOIN [FileContent] ON [FileName].[FileContentID] = [FileContent].[ID] WHERE [FileContent].[FileCategory]=[FC:] ORDER BY [FileName].[Label]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					int id = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					string label = (string)dt.Rows[i]["Label"];
					int fci = Convert.ToInt32(dt.Rows[i]["FCID"]);
					Item item = new Item(id, label, fci);
					list.Add(item);
				}
				return list;
			}
		}

		/// <summary>
		/// Same query as GetPictureList, with the category taken from the enum's integer value; an
		/// empty list comes back when nothing matches.
		/// </summary>
		public List<Item> GetFileItemList(FileCategories fileCategory, bool transaction)
		{
			List<Item> list = new List<Item>();
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FC", OleDbType.Integer, (int)fileCategory)
			};
			using (DataTable dt = ExecuteDBQuery("SELECT [FileName].[Label], [FileName].[ID] AS [FileNameID], [FileContent].[ID] AS [FCID] FROM [FileName] INNER JOIN [FileContent] ON [FileName].[FileContentID] = [FileContent].[ID] WHERE [FileContent].[FileCategory]=[FC:] ORDER BY [FileName].[Label]", oleDatabaseCommandParameters, transaction))
			{
				int count = dt.Rows.Count;
				for (int i = 0; i < count; i++)
				{
					int id = Convert.ToInt32(dt.Rows[i]["FileNameID"]);
					string label = (string)dt.Rows[i]["Label"];
					int fci = Convert.ToInt32(dt.Rows[i]["FCID"]);
					Item item = new Item(id, label, fci);
					list.Add(item);
				}
				return list;
			}
		}
#pragma warning restore CA1416

		/// <summary>
		/// Looks up the content row behind the FileName with ID fileId and stores binaryContent in
		/// its ReducedImageFileContent column. Since content rows are shared by checksum, every
		/// FileName using that content sees the new reduced image. An unknown FileName, or a
		/// content ID of zero or less, leaves the database unchanged, and an update affecting other
		/// than one row throws a plain Exception.
		/// </summary>
		public void SaveReducedImageFileContent(int fileId, byte[] binaryContent, bool transaction)
		{
			int fileContentID = -1;
			var oleDatabaseCommandParameters = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>
			{
				new OleDatabaseCommandParameter("FileNameID", OleDbType.Integer, fileId)
			};
			using (DataTable dataTable = ExecuteDBQuery("SELECT FileName.FileContentID FROM FileName WHERE FileName.ID=[FileNameID:]", oleDatabaseCommandParameters, transaction))
			{
				if (dataTable.Rows.Count > 0)
				{
					fileContentID = Convert.ToInt32(dataTable.Rows[0]["FileContentID"]);
				}
				if (fileContentID > 0)
				{
					string cmdText = "UPDATE FileContent SET ReducedImageFileContent=[ReducedContent:] WHERE ID=[FileContentID:]";
					var collection = new OleDatabaseCommandParameterCollection<OleDatabaseCommandParameter>();
					OleDatabaseCommandParameter oleDatabaseCommandParameter = new OleDatabaseCommandParameter("ReducedContent", OleDbType.Binary, binaryContent);
					OleDatabaseCommandParameter oleDatabaseCommandParameter2 = new OleDatabaseCommandParameter("FileContentID", OleDbType.Integer, fileContentID);
					collection.Add(oleDatabaseCommandParameter);
					collection.Add(oleDatabaseCommandParameter2);
					if (ExecuteDBNonQuery(cmdText, collection, transaction) != 1)
					{
						throw new Exception();
					}
				}
			}
		}
	}
}
