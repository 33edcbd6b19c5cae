using System;

// A Spine slot and the attachment a suit puts in it ("" empties the slot).
[Serializable]
public class SlotAttachment
{
    public string slot = "";
    public string attachment = "";
}
