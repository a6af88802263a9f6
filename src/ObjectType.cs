/// <summary>
/// Card face design and prop art kinds. The names are Resources folder names ("Prefab/Card/" and
/// "ImagePrefab/" + name); max is the count.
/// </summary>
public enum ObjectType
{
    Card_Front_1,
    Card_Front_2,
    Card_Front_3,
    Card_Front_4,
    Card_Front_7,
    Card_Front_8,
    Card_Props,
    max,
}
