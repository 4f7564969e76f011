/// Creates a Tweakable allowing to toggle the value
/// false or true

using System;

namespace Tweaker
{
  /// <summary>
  /// Usable on fields and properties
  /// </summary>
  [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
  public class TweakBool : Attribute
  {
    /// <summary>
    /// The attribute carries no data; marking a member is enough.
    /// </summary>
    public TweakBool() { }
  }
}
