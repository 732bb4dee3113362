/// <summary>
/// The stat-raising ability effects, under the name Fighter uses; the values are those of
/// DataMgr.AbilityEffectType, the one list of effect kinds.
/// </summary>
public enum EnumEffectType
{
    HP = (int)DataMgr.AbilityEffectType.HP,
    Attack = (int)DataMgr.AbilityEffectType.Attack,
    Defence = (int)DataMgr.AbilityEffectType.Defence,
    Energy = (int)DataMgr.AbilityEffectType.Energy,
}
