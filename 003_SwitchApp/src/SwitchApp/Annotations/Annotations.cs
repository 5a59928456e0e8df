using System;

namespace SwitchApp.Annotations
{

  /// <summary>
  /// Indicates that the value of marked element could be <c>null</c> sometimes,
  /// so the check for <c>null</c> is necessary before its usage
  /// </summary>
  /// <example><code>
  /// [CanBeNull] object Test() => null;
  /// 
  /// void UseTest() {
  ///   var p = Test();
  ///   var s = p.ToString(); // Warning: Possible 'System.NullReferenceException'
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
  public sealed class CanBeNullAttribute : Attribute {}

  /// <summary>
  /// Indicates that the value of marked element could never be <c>null</c>
  /// </summary>
  /// <example><code>
  /// [NotNull] object Foo() {
  ///   return null; // Warning: Possible 'null' assignment
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field | AttributeTargets.Event |
    AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.GenericParameter)]
  public sealed class NotNullAttribute : Attribute {}

  /// <summary>
  /// Indicates that collection or enumerable value does not contains null elements
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field)]
  public sealed class ItemNotNullAttribute : Attribute {}

  /// <summary>
  /// Indicates that collection or enumerable value can contains null elements
  /// </summary>
  [AttributeUsage(
    AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
    AttributeTargets.Delegate | AttributeTargets.Field)]
  public sealed class ItemCanBeNullAttribute : Attribute {}

  /// <summary>
  /// Indicates that marked method builds string by format pattern and (optional) arguments.
  /// Parameter, which contains format string, should be given in constructor.
  /// The format string should be in <see cref="string.Format(IFormatProvider,string,object[])"/> -like form
  /// </summary>
  /// <example><code>
  /// [StringFormatMethod("message")]
  /// void ShowError(string message, params object[] args) { /* do something */ }
  /// 
  /// void Foo() {
  ///   ShowError("Failed: {0}"); // Warning: Non-existing argument in format string
  /// }
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate)]
  public sealed class StringFormatMethodAttribute : Attribute
  {
    /// <param name="formatParameterName">
    /// Specifies which parameter of an annotated method should be treated as format-string
    /// </param>
    public StringFormatMethodAttribute([NotNull] string formatParameterName)
    {
      // Stored without a check; the [NotNull] marks only warn at analysis time. The value must
      // name a parameter of the annotated method exactly, since that is how the format string is
      // found.
      FormatParameterName = formatParameterName;
    }

    /// <summary>
    /// The private setter fixes the name at construction, so each attribute instance always names
    /// one parameter.
    /// </summary>
    [NotNull] public string FormatParameterName { get; private set; }
  }

  /// <summary>
  /// Indicates that value of a field or local variable should be from particular enumeration
  /// </summary>
  /// <example><code>
  /// public const long COLOR_WHITE = 0xFFFFFFFF;
  /// public const long COLOR_BLACK = 0xFF000000;
  /// 
  /// [ValueProvider("Colors")] public long myColor = COLOR_BLACK;
  /// // Warning: Value of 'myColor' should be one of: [COLOR_WHITE, COLOR_BLACK]
  /// </code></example>
  [AttributeUsage(
    AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter,
    AllowMultiple = true)]
  public sealed class ValueProviderAttribute : Attribute
  {
    /// <summary>
    /// AllowMultiple is true, so one member can carry several of these attributes, each naming one
    /// provider.
    /// </summary>
    [NotNull] public string Name { get; private set; }

    /// <summary>
    /// These attributes change nothing at run time. They only mark code for static analysis, so a
    /// wrong name shows up as a missed warning, not as an error.
    /// </summary>
    public ValueProviderAttribute([NotNull] string name)
    {
      Name = name;
    }
  }
}
