/*
 * Exception for this suite that can name the parameter it concerns; ParamName stays null unless a
 * constructor taking paramName is used.
 */
using System;

namespace Dial.PhotometrySuite.ErrorHandling.Public {
   [Serializable()]
   public class PhotometrySuiteException : Exception {

      public string? ParamName { get; }

      public PhotometrySuiteException() : base() { }

      public PhotometrySuiteException(string message) : base(message) { }

      public PhotometrySuiteException(string paramName, string message) : base(message) {
         ParamName = paramName;
      }

      /// <summary>
      /// Passing inner on keeps the original cause available as InnerException.
      /// </summary>
      public PhotometrySuiteException(string paramName, string message, Exception inner) : base(message, inner) {
         ParamName = paramName;
      }
   }
}
