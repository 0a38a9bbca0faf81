/// <summary>
/// Export formats with fixed values: PDF is 1, XLS is 2.
/// </summary>
public enum EXPORT_TYPE
{
    TYPE_PDF = 1,
    TYPE_XLS = 2
}
