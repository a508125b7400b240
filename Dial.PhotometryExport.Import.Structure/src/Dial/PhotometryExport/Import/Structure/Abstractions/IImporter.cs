/*
 * Declares the import entry points that turn one or more articles into a list of photometry file
 * models. Four overloads take a single article or a list, with the file name pattern given as a
 * string or as a FilenamePattern, plus a target folder.
 */
using System.Collections.Generic;
using Dial.PhotometryExport.Model;
using Dial.PhotometryExport.Model.Enumerations;
using Dial.FilepathGenerator.GenerationPattern;
using Structure;

namespace Dial.PhotometryExport.Import.Structure.Abstractions;

public interface IImporter
{
    /// <summary>
    /// Optional settings default to zero rotation, the LEO-shape flag off, date and operator
    /// overwrite on and language id 0.
    /// </summary>
    List<PhotometryFileModel> Parse(Article article, FileType fileType, string pattern, string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false, bool overwriteDateAndOperator = true, int languageId = 0);

    List<PhotometryFileModel> Parse(List<Article> articles, FileType fileType, string pattern, string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false, bool overwriteDateAndOperator = true, int languageId = 0);

    List<PhotometryFileModel> Parse(Article article, FileType fileType, FilenamePattern pattern, string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false, bool overwriteDateAndOperator = true, int languageId = 0);

    List<PhotometryFileModel> Parse(List<Article> articles, FileType fileType, FilenamePattern pattern, string folderPath, double g0Rotation = 0, bool useLeoShapeAsCaseShape = false, bool overwriteDateAndOperator = true, int languageId = 0);
        
    List<PhotometryFileModel> Parse(Article article);
}
