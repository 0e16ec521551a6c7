/// <summary>
/// Ten property kinds, from position to color, numbered from zero.
/// </summary>
public enum LeanProp {
    position,localPosition,x,y,z,localX,localY,localZ,scale,color
}
