/*
 * Reads one language's rows from the SearchTable or LampSearchTable of a database file through the
 * ACE OLE DB provider. It pushes them to subscribers as groups of consecutive rows with the same
 * ArticleNodeId. Each subscription to ReadDbAsync starts Read on a task, and Read opens the shared
 * connection, turns each record into a SearchRow through CreateSearchRow and batches the rows.
 * Errors, such as an unknown product part or category, are passed to OnError.
 */
using System.Data;
using System.Data.OleDb;
using System.Reactive.Linq;
using Optional;
using SearchTableWorksEnums;

namespace Dial.Catalogues.SearchTableRx;

public class SearchTableDbReader : IDisposable
{
    private readonly OleDbConnection _con;

    /// <summary>
    /// Only checks that the file exists; the connection is created here but opened in Read.
    /// </summary>
    public SearchTableDbReader(string filePath)
    {
        if (!File.Exists(filePath))
        {
            throw new ArgumentException("File not found");
        }

        string connectionString =
            $"Provider=Microsoft.ACE.OLEDB.12.0;Data Source={filePath};Persist Security Info=False;";
        _con = new OleDbConnection(connectionString);
    }

    /// <summary>
    /// Nothing runs until someone subscribes. The token is cancelled when the subscriber disposes,
    /// which stops the row loop in Read; it is also passed to the task.
    /// </summary>
    public IObservable<SearchRowGroup> ReadDbAsync(int langId, SearchTableType type) =>
        Observable.Create<SearchRowGroup>((observable, token) => Task.Factory.StartNew(
            () => Read(observable, langId, type, token)
            , token));

    private void Read(IObserver<SearchRowGroup> observer, int langId, SearchTableType type,
                      CancellationToken token)
    {
        string tableName = type == SearchTableType.Search ? "SearchTable" : "LampSearchTable";
        string sql =
            $"SELECT ArticleNodeId, LanguageId, ProductPart, Category, Value, NumericValue, Id, ParentId FROM {tableName} WHERE LanguageId = {langId} ORDER BY ArticleNodeId";

        IDataReader? reader = null;
        try
        {
            _con.Open();
            OleDbCommand cmd = new OleDbCommand(sql, _con);
            // CloseConnection makes closing the reader in the finally block also close _con.
            reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);

            SearchRowGroup? currentGroup = null;

            // The query sorts by ArticleNodeId, so equal ids arrive together. For example, ids 5,
            // 5, 7 produce a group for 5 with two rows, emitted when the 7 row arrives, and a
            // group for 7, emitted after the loop.
            while (!token.IsCancellationRequested && reader.Read())
            {
                SearchRow row = CreateSearchRow(reader);

                currentGroup ??= new SearchRowGroup { ArticleNodeId = row.ArticleNodeId };

                if (currentGroup.ArticleNodeId == row.ArticleNodeId)
                {
                    currentGroup.ArticleSearchRows.Add(row);
                }
                else
                {
                    observer.OnNext(currentGroup);
                    currentGroup = new SearchRowGroup
                    {
                        ArticleNodeId = row.ArticleNodeId,
                        ArticleSearchRows = { row }
                    };
                }
            }

            // Emits the last open group, which the loop itself never emits; the group stays null
            // when the query returned no rows.
            if (currentGroup is not null)
            {
                observer.OnNext(currentGroup);
            }

            observer.OnCompleted();
        }
        catch (Exception ex)
        {
            observer.OnError(ex);
        }
        finally
        {
            observer.OnCompleted();
            reader?.Close();
        }
    }

    /// <summary>
    /// Column indexes follow the SELECT list: 0 ArticleNodeId, 2 ProductPart, 3 Category, 4 Value,
    /// 5 NumericValue, 6 Id, 7 ParentId; index 1 (LanguageId) is not read.
    /// </summary>
    private static SearchRow CreateSearchRow(IDataReader dataReader)
    {
        Option<string> value = dataReader.IsDBNull(4) ? Option.None<string>() : Option.Some(dataReader.GetString(4));
        Option<double> numeric = dataReader.IsDBNull(5)
            ? Option.None<double>()
            : Option.Some(dataReader.GetDouble(5));
        Option<int> nodeId = dataReader.IsDBNull(6) ? Option.None<int>() : Option.Some(dataReader.GetInt32(6));

        // A numeric value wins over a node id, and a row with neither is Text even when Value is
        // null. For example, NumericValue 2.5 with Id 12 yields CategoryType.Value.
        CategoryType categoryType = CategoryType.Text;
        if (numeric.HasValue)
        {
            categoryType = CategoryType.Value;
        }
        else if (nodeId.HasValue)
        {
            categoryType = CategoryType.NodeId;
        }

        return new SearchRow
        {
            ArticleNodeId = dataReader.GetInt32(0),
            ProductPart = (ProductParts)Enum.Parse(typeof(ProductParts), dataReader.GetString(2)),
            Category = GetSearchCategory(dataReader),
            CategoryString = dataReader.GetString(3),
            CategoryType = categoryType,
            Value = value,
            Numeric = numeric,
            NodeId = nodeId,
            ParentId = dataReader.GetInt32(7)
        };
    }

    private static SearchCategories GetSearchCategory(IDataReader dataReader)
    {
        string categoryString = dataReader.GetString(3);

        // Exact, case-sensitive match first.
        if (Enum.TryParse(categoryString, out SearchCategories searchCategory))
        {
            return searchCategory;
        }

        // Any name that is not an exact member but contains "AdditionalText" maps to that single
        // member; CreateSearchRow keeps the raw text in CategoryString.
        if (categoryString.Contains("AdditionalText"))
        {
            return SearchCategories.AdditionalText;
        }

        throw new ArgumentException($"Der angeforderte Wert {categoryString} konnte nicht gefunden werden.");
    }

    public void Dispose() => _con?.Dispose();
}
