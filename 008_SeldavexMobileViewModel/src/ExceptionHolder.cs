using System;

namespace Seldavex.Mobile.ViewModel
{
  /// <summary>
  /// Very simple holders used in streams to prevent <see cref="NullReferenceException"/>s.
  /// </summary>
  public sealed class ExceptionHolder
  {
    public Exception Exception { get; }
    public bool Observed { get; private set; }

    /// <summary>
    /// Rejects null so that consumers of the stream can read Exception without a null check.
    /// </summary>
    public ExceptionHolder(Exception exception)
    {
      if (exception == null)
        throw new ArgumentNullException(nameof(exception));
      Exception = exception;
    }

    /// <summary>
    /// Once marked, AuthenticationErrors.Errors no longer replays this error to new subscribers.
    /// </summary>
    public void MarkAsObserved()
    {
      Observed = true;
    }
  }
}
