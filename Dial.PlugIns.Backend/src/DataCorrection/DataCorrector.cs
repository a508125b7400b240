/*
 * Normalises articles in place. Lamp sockets that are empty, "led" in any case, or one to three
 * dashes become the translated no-socket text. An article whose four dimensions are all zero and
 * that has exactly one data item takes its length, width and height from a millimetre size string.
 */
using Dial.PlugInComponents.Model;
using Dial.PlugInComponents.Translations;

namespace Dial.PlugIns.Backend.DataCorrection;

public class DataCorrector
{
    #region Methods

    public void CorrectArticleInfos(List<Article> articles)
    {
        foreach (Article article in articles)
        {
            CorrectSockets(article);
            FillMissingCaseInformation(article);
        }
    }

    private static void CorrectSockets(Article article)
    {
        foreach (Lamp lamp in article.Lamps)
        {
            if (string.IsNullOrEmpty(lamp.Socket) || lamp.Socket.ToLower().Equals(@"led") || lamp.Socket.Equals(@"-") || lamp.Socket.Equals(@"--") || lamp.Socket.Equals(@"---"))
            {
                lamp.Socket = Translations.NoSocket;
            }
        }
    }

    private static void FillMissingCaseInformation(Article article)
    {
        if (article.Length == 0 && article.Width == 0 && article.Height == 0 && article.Diameter == 0 && article.NrDataItems.Equals(1) && !string.IsNullOrEmpty(article.FirstDataItemWithLeoSizeInMillimeter))
        {
            var size = article.FirstDataItemWithLeoSizeInMillimeter.Split('x');
            article.Length = Convert.ToDouble(size[0]) / 1000;
            article.Width = Convert.ToDouble(size[1]) / 1000;
            article.Height = Convert.ToDouble(size[2]) / 1000;
        }
    }

    #endregion
}
