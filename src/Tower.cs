/// <summary>
/// Plain container for one tower type's name, combat values, four resource costs and level cap,
/// filled only through its constructor.
/// </summary>
public class Tower{
	public string name;
	public int damage;
	public float range;
	public float fireRate;
	public int gold;
	public int wood;
	public int stone;
	public int iron;
	public int maxLevel;
	public char attackType;
	public bool attackFlying;
	public string category;
	public char towerType;

	/// <summary>
	/// The last parameter, type, is stored in towerType; attackType is a separate field.
	/// </summary>
	public Tower(string name, int damage, float range, float fireRate, int gold, int wood, int stone, int iron, int maxLevel, char attackType, bool attackFlying, string category, char type){
		this.name = name;
		this.damage = damage;
		this.range = range;
		this.fireRate = fireRate;
		this.gold = gold;
		this.wood = wood;
		this.stone = stone;
		this.iron = iron;
		this.maxLevel = maxLevel;
		this.attackType = attackType;
		this.attackFlying = attackFlying;
		this.category = category;
		this.towerType = type;
    }
}
