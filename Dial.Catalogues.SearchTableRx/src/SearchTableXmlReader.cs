/*
 * Streams SearchRow objects from an XML export of SearchTable or LampSearchTable, read directly or
 * from a zip whose entries are extracted next to it. ReadXmlAsync picks the table name and
 * extracts and locates the XML file at call time. Each subscription then schedules ReadXmlFile on
 * a new thread. ReadXmlFile walks the row elements in a fixed order, uses SetCategory and
 * ReadContent for the variable parts and pushes each row as it is read. The language id comes from
 * the "(n)" in the file name, and Dispose removes extracted files.
 */
using System.IO;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Optional;
using SearchTableWorksEnums;

namespace Dial.Catalogues.SearchTableRx;

public class SearchTableXmlReader : IDisposable
{
    private string _filePath;
    private CancellationDisposable? _cancellation;
    private ZipTempDecompressor? _zipDecompressor;
    private string _searchTableName;
    /// <summary>
    /// The extension check ignores case, so "Table.XML" is accepted.
    /// </summary>
    public SearchTableXmlReader(string filePath)
    {
        if (!filePath.ToLower().EndsWith(".xml") && !filePath.ToLower().EndsWith(".zip"))
        {
            throw new ArgumentException("Please provide a xml or zip file");
        }

        if (!System.IO.File.Exists(filePath))
        {
            throw new ArgumentException("File not found: " + filePath);
        }

        _filePath = filePath;
    }

    /// <summary>
    ///     Starts the file reader in another thread
    /// </summary>
    /// <returns>Observable of searchrow</returns>
    public IObservable<SearchRow> ReadXmlAsync(bool isLampSearchTable = false)
    {
        // Extraction happens here rather than on subscribe, so zip and file-name errors throw to
        // the caller. _filePath is then replaced by the extracted XML path, so a second call on
        // the same instance skips extraction and reuses that file.
        _searchTableName = isLampSearchTable ? "LampSearchTable" : "SearchTable";
        if (_filePath.ToLower().EndsWith(".zip"))
        {
            UnzipSearchTable();
        }

        return Observable.Create<SearchRow>(observer =>
        {
            // Each subscription overwrites _cancellation, so Dispose reaches only the most recent
            // one.
            _cancellation = new CancellationDisposable();
            Tuple<IObserver<SearchRow>, CancellationDisposable> args = new(observer, _cancellation);
            NewThreadScheduler.Default.Schedule(args, ReadXmlFile);
            return _cancellation;
        });
    }

    private void UnzipSearchTable()
    {
        _zipDecompressor = new ZipTempDecompressor();
        List<string> decompressedFiles = _zipDecompressor.DecompressToDirectory(_filePath);
        // Matches e.g. "searchtable(12).xml" with a 1 to 4 digit id; the pattern is anchored to the
        // start of the file name, so "lampsearchtable(12).xml" does not match SearchTable.
        Regex regex = new Regex(@"(^|[\\/])" + $"{_searchTableName.ToLower()}" + @"\([0-9]{1,4}\).xml$");
        // First throws InvalidOperationException when no extracted file matches the pattern.
        _filePath = decompressedFiles.First(s => regex.IsMatch(s.ToLower()));
        if (string.IsNullOrEmpty(_filePath) || !File.Exists(_filePath))
        {
            throw new FileNotFoundException($"{_searchTableName}(langId).xml not found in Zipfile");
        }
    }

    /// <summary>
    ///     Reads the XML file and passes each row to the observer
    /// </summary>
    /// <returns>The cancellation of the subscription</returns>
    private IDisposable ReadXmlFile(IScheduler scheduler, Tuple<IObserver<SearchRow>, CancellationDisposable> args)
    {
        IObserver<SearchRow> observer = args.Item1;
        CancellationDisposable cancellation = args.Item2;
        try
        {
            // Fails for names without "(n)"; that case is reported through OnError.
            int langId = GetLanguagedIdFromFileName(_filePath);
            using FileStream fileStream = new(_filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
            // A null resolver keeps the reader from loading external resources that the document
            // refers to.
            XmlTextReader xmlReader = new(fileStream) { XmlResolver = null };

            // The expected layout is a DocumentElement root holding one element per row, named by
            // the table name plus the language id; for example, SearchTable12 for a file named
            // SearchTable(12).xml.
            xmlReader.ReadStartElement("DocumentElement");
            xmlReader.MoveToContent();

            try
            {
                // The loop ends at the first element with another name, normally the end of
                // DocumentElement.
                while (xmlReader.LocalName == $"{_searchTableName}{langId}")
                {
                    SearchRow searchRow = new();
                    xmlReader.ReadStartElement($"{_searchTableName}{langId}");
                    xmlReader.MoveToContent();
                    // Child elements are read by position, not by name: ArticleNodeId, ProductPart
                    // and Category, then any of Id, NumericValue and Value, then ParentId.
                    searchRow.ArticleNodeId = xmlReader.ReadElementContentAsInt();
                    xmlReader.MoveToContent();
                    searchRow.ProductPart =
                        (ProductParts)Enum.Parse(typeof(ProductParts), xmlReader.ReadElementContentAsString());
                    xmlReader.MoveToContent();
                    SetCategory(xmlReader, searchRow);
                    xmlReader.MoveToContent();
                    ReadContent(xmlReader, searchRow);
                    searchRow.ParentId = xmlReader.ReadElementContentAsInt();
                    xmlReader.ReadEndElement();

                    // Each row is pushed as soon as it is complete, so rows read before a failure
                    // have already reached the observer.
                    observer.OnNext(searchRow);

                    xmlReader.MoveToContent();
                }
            }
            catch (Exception e)
            {
                observer.OnError(e);
            }

            xmlReader.Close();
            observer.OnCompleted();
        }
        catch (Exception ex)
        {
            observer.OnError(ex);
        }

        return cancellation;
    }

    private static void SetCategory(XmlTextReader xmlReader, SearchRow searchRow)
    {
        string category = xmlReader.ReadElementContentAsString();
        // Unlike the database reader, this parse ignores case.
        if (Enum.TryParse(category, true, out SearchCategories searchCategory))
        {
            searchRow.Category = searchCategory;
        }
        else
        {
            if (category.Contains("AdditionalText"))
            {
                searchRow.Category = SearchCategories.AdditionalText;
            }
            else
            {
                throw new ArgumentException($"Der angeforderte Wert {category} konnte nicht gefunden werden.");
            }
        }

        // The raw name is kept, so different AdditionalText variants stay distinguishable.
        searchRow.CategoryString = category;
    }

    /// <summary>
    /// Consumes any run of Id, NumericValue and Value elements in any order. Each one sets
    /// CategoryType, so the last one read decides it; for example, Value then Id gives NodeId with
    /// both slots filled. The loop stops at the first other element, and ParentId is then read from
    /// that element.
    /// </summary>
    private static void ReadContent(XmlTextReader xmlReader, SearchRow searchRow)
    {
        string[] tags = ["Id", "NumericValue", "Value"];
        while (tags.Contains(xmlReader.LocalName))
        {
            if (xmlReader.LocalName == "Value")
            {
                searchRow.CategoryType = CategoryType.Text;
                searchRow.Value = Option.Some(xmlReader.ReadElementContentAsString());
            }

            if (xmlReader.LocalName == "Id")
            {
                searchRow.CategoryType = CategoryType.NodeId;
                searchRow.NodeId = Option.Some(xmlReader.ReadElementContentAsInt());
            }

            if (xmlReader.LocalName == "NumericValue")
            {
                searchRow.CategoryType = CategoryType.Value;
                searchRow.Numeric = Option.Some(xmlReader.ReadElementContentAsDouble());
            }

            xmlReader.MoveToContent();
        }
    }

    /// <summary>
    /// Takes the text between the last "(" and the last ")". For example,
    /// "C:\data(1)\SearchTable(12).xml" gives 12, because earlier parentheses in folder names are
    /// skipped.
    /// </summary>
    private static int GetLanguagedIdFromFileName(string fileName)
    {
        int begin = fileName.LastIndexOf('(');
        int end = fileName.LastIndexOf(')');
        return int.Parse(fileName.Substring(begin + 1, end - begin - 1));
    }

    /// <summary>
    /// Cancels the latest subscription and deletes any files extracted from the zip.
    /// </summary>
    public void Dispose()
    {
        if (_cancellation is not null && !_cancellation.IsDisposed)
        {
            _cancellation.Dispose();
        }

        if (_zipDecompressor is not null)
        {
            _zipDecompressor.Dispose();
        }
    }
}
