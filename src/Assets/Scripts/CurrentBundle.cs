/// <summary>
/// Exposes one fixed version string as a static read-only field.
/// </summary>
public static class CurrentBundle {
    public static readonly string version = "1.1.2";
}
