/*
 * Exception with the standard constructors, each forwarding any message and inner exception to
 * Exception.
 */
using System;

public class MRAssetException : Exception
{
  public MRAssetException()
  {
  }

  public MRAssetException( string message )
    : base(message)
  {
  }

  public MRAssetException( string message, Exception inner )
    : base(message, inner)
  {
  }
}
