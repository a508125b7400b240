/*
 * Value type recording a parse failure: the row number, that row's text and a description.
 */
namespace Dial.PhotometrySuite.ErrorHandling.Public {
   public struct ParsingError {
      public ParsingError(int row, string rowContent, string description) {
         Row = row;
         RowContent = rowContent;
         Description = description;
      }

      public int Row;
      public string RowContent;
      public string Description;

      public override string ToString() {
         // For row 3, content "abc" and description "bad", this yields "Zeile: 3, Inhalt: abc
         // Beschreibung: bad".
         return $"Zeile: {Row}, Inhalt: {RowContent} Beschreibung: {Description}";
      }
   }
}
