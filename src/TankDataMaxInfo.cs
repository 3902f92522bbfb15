public struct TankDataMaxInfo {
   
    public float hpMax;            //hp生命值
    public float moveDistMax;      //可移动距离
    public float maxPowerMax;      //炮弹蓄力条
    
    /// <summary>
    /// A single gunAngleMax, while TankDataInfo keeps separate min and max angles.
    /// </summary>
    public float gunAngleMax;       //炮口角度
    public float mainGunHurtMax;     //主炮弹伤害
    public float vicGunHurtMax;     //副炮弹伤害
}
