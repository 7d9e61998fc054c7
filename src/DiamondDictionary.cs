/*
 * Maps each DiamondType to a name string through a static table that the type constructor fills
 * once. GetNameByType is the only lookup, and it logs an error for any value missing from the
 * table. SplineTrailCreator gives that name to every object it spawns.
 */
using System.Collections.Generic;

public class DiamondDictionary
{
    /// <summary>
    /// Holds one entry per DiamondType member. Each string's suffix is the member's index within
    /// its group plus one, and the Ultimate members map to square names.
    /// </summary>
    protected static Dictionary<DiamondType, string> TypeToNameDictionary;

    static DiamondDictionary()
    {
        //如果要添加新的水晶，需要以下修改
        //1.场景中添加新的水晶和隧道prefab，以需隧道生成类SplineTrailCreator中的public DiamondType diamondType变量修改
        //2.添加prefab相关的psb生成texture2d，拷贝psb文件到Cluster/_Common/Atlases/Sprites文件夹
        TypeToNameDictionary = new Dictionary<DiamondType, string>()
        {
            {DiamondType.diamondCircle_0,"diamond_circle_1"},
            {DiamondType.diamondCircle_1,"diamond_circle_2"},
            {DiamondType.diamondCircle_2,"diamond_circle_3"},
            {DiamondType.diamondCircle_3,"diamond_circle_4"},
            {DiamondType.diamondCircle_4,"diamond_circle_5"},
			
            {DiamondType.diamondPlygon_0,"diamond_four_1"},
			{DiamondType.diamondPlygon_1,"diamond_four_2"},
			
            {DiamondType.diamondTriangle_0,"diamond_triangle_1"},
			{DiamondType.diamondTriangle_1,"diamond_triangle_2"},
			
            {DiamondType.diamondHeart_0,"diamond_heart_1"},
			{DiamondType.diamondHeart_1,"diamond_heart_2"},
			
            {DiamondType.diamondStar_0,"diamond_star_1"},
			{DiamondType.diamondStar_1,"diamond_star_2"},
			
            {DiamondType.diamondUltimate_0,"diamond_square_1"},
			{DiamondType.diamondUltimate_1,"diamond_square_2"},
			{DiamondType.diamondUltimate_2,"diamond_square_3"},
			{DiamondType.diamondUltimate_3,"diamond_square_4"},
			{DiamondType.diamondUltimate_4,"diamond_square_5"},

            {DiamondType.diamondFruit_0,"diamond_fruit_1"},
            {DiamondType.diamondFruit_1,"diamond_fruit_2"},
            {DiamondType.diamondFruit_2,"diamond_fruit_3"},
            {DiamondType.diamondFruit_3,"diamond_fruit_4"},
            {DiamondType.diamondFruit_4,"diamond_fruit_5"},

            {DiamondType.bossHitWeapon_0,"diamond_circle_boss_hit_weapon_1"},
        };
    }

    public static string GetNameByType(DiamondType type)
    {
        // A value cast from a byte that names no member, such as 50, misses here and falls through
        // to the error log.
        if (TypeToNameDictionary.ContainsKey(type))
        {
            return TypeToNameDictionary[type];
        }

        Logger.Error("Can't Find " + type.ToString(), false);
        return string.Empty;
    }

    /// <summary>
    /// Values are implicit apart from the first and the last: diamondCircle_2 to diamondCircle_4
    /// are 15 to 17, the fruit members are 18 to 22, and bossHitWeapon_0 is 100. Inserting a member
    /// mid-list would renumber every member after it, which matters because SplineTrailCreator
    /// serializes a field of this type.
    /// </summary>
    public enum DiamondType : byte
    {
        diamondCircle_0 = 0,
        diamondCircle_1,
        diamondPlygon_0,
        diamondPlygon_1,
        diamondTriangle_0,
        diamondTriangle_1,
        diamondHeart_0,
        diamondHeart_1,
        diamondStar_0,
        diamondStar_1,
        diamondUltimate_0,
        diamondUltimate_1,
        diamondUltimate_2,
        diamondUltimate_3,
        diamondUltimate_4,
        diamondCircle_2,
        diamondCircle_3,
        diamondCircle_4,

        diamondFruit_0,
        diamondFruit_1,
        diamondFruit_2,
        diamondFruit_3,
        diamondFruit_4,
        bossHitWeapon_0 = 100,
    }
}
