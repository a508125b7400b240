/*
 * Carries either a value or the text of an error, which callers read only through Case: it hands
 * the content to exactly one of two callbacks. The Either factory builds each side as its own
 * private sealed class, so the side is fixed when the object is made.
 */
namespace Dial.PhotometrySuite.ErrorHandling.Public {
   /// <summary>
   /// A result that is either a value (Left) or the text of what went wrong (Right).
   /// </summary>
   public interface IEither<TLeft, TRight> {
      T Case<T>(Func<TLeft, T> left, Func<TRight, T> right);
      void Case(Action<TLeft> left, Action<TRight> right);
   }

   public static class Either {
      public static IEither<TLeft, TRight> Left<TLeft, TRight>(TLeft value) => new LeftCase<TLeft, TRight>(value);

      public static IEither<TLeft, TRight> Right<TLeft, TRight>(TRight value) => new RightCase<TLeft, TRight>(value);

      /// <summary>
      /// Runs only the left callback with the stored value, and never invokes the right one.
      /// </summary>
      private sealed class LeftCase<TLeft, TRight> : IEither<TLeft, TRight> {
         private readonly TLeft _value;

         public LeftCase(TLeft value) {
            _value = value;
         }

         public T Case<T>(Func<TLeft, T> left, Func<TRight, T> right) => left(_value);

         public void Case(Action<TLeft> left, Action<TRight> right) => left(_value);
      }

      /// <summary>
      /// Mirror of LeftCase: only the right callback runs.
      /// </summary>
      private sealed class RightCase<TLeft, TRight> : IEither<TLeft, TRight> {
         private readonly TRight _value;

         public RightCase(TRight value) {
            _value = value;
         }

         public T Case<T>(Func<TLeft, T> left, Func<TRight, T> right) => right(_value);

         public void Case(Action<TLeft> left, Action<TRight> right) => right(_value);
      }
   }
}
