namespace Dial.PhotometrySuite.ErrorHandling.Public {
   public enum MessageResult {
      /// <summary>
      /// Yes is the zero value, so an unset MessageResult reads as Yes.
      /// </summary>
      Yes,
      No,
      Undefined
   }

   public enum MessageType {
      Error,
      Information,
      Question,
      Warning,

      // Names the callers use for the kinds above.
      ERROR = Error,
      ErrorMessage = Error,
      Message = Information,
      SevereWarning = Warning,
      WarningMessage = Warning
   }
}
