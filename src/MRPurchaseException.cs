/*
 * Exception that can carry an MRPurchaseResult alongside the usual message and inner exception;
 * constructors without a result argument leave Result at its default value.
 */
using System;

public class MRPurchaseException : Exception
{
  public MRPurchaseException()
  {
  }

  public MRPurchaseException( MRPurchaseResult result )
  {
    Result = result;
  }

  public MRPurchaseException( string message )
    : base(message)
  {
  }

  public MRPurchaseException( string message, MRPurchaseResult result )
    : base(message)
  {
    Result = result;
  }

  public MRPurchaseException( string message, Exception inner )
    : base(message, inner)
  {
  }

  public MRPurchaseException( string message, Exception inner, MRPurchaseResult result )
    : base(message, inner)
  {
    Result = result;
  }

  /// <summary>
  /// Set only by constructors, so callers can read it but not change it.
  /// </summary>
  public MRPurchaseResult Result { get; private set; }
}
