// Items that set themselves up from their inspector values when the level is initialised (StageManager.FixEditor)
public interface IFixEditor
{
    /// <summary>
    /// Takes no arguments, so each implementation works only from its own serialized values.
    /// </summary>
    void EditorFix();
}
