/// <summary>
/// Names the robot's nine body parts and the three states a part can be in.
/// </summary>
public enum Parts
{
    Head,
    Chest,
    RightArm,
    LeftArm,
    RightThigh,
    LeftThigh,
    RightLeg,
    LeftLeg,
    Spine
}

public enum PartState
{
    Intact,
    NeedsReplacement,
    Damaged
}
