// Level items that keep their state at a checkpoint and get it back when Bob continues from it
public interface ICheckpoint
{
    void CheckpointSave();
    void CheckpointRestore();
}
