/*
 * Response states, valued 0 for Begin through 3 for Cancel.
 */
namespace cn.sharesdk.unity3d
{
  public enum ResponseState
  {
      Begin,
      Success,
      Fail,
      Cancel,
  } // ResponseState
}
