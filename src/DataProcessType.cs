/// <summary>
/// Where a load or save goes: a local file, the cloud, or both.
/// </summary>
public enum DataProcessType
{
    LocalOnly,
    CloudOnly,
    Both
}
