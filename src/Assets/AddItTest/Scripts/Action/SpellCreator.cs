/*
 * Builds ISpell instances from spell data, choosing the class by the data's OverrideLogicScript
 * string. A null or empty script name gives the generic Spell. Any other name is looked up in a
 * fixed switch of exact class names, and an unknown name throws rather than falling back to Spell.
 * The public CreateSpell decides between the two paths, and the private overload holds the
 * name-to-constructor table.
 */
using System;
using CombatSystem.Core;
using CombatSystem.Scripts;

namespace CombatSystem.GamePlay
{
    public static class SpellCreator
    {
        /// <summary>
        /// Returns null for null data instead of throwing, so callers must check the result. Owner
        /// is not checked here and is handed straight to the constructor; equipment is optional and
        /// defaults to null.
        /// </summary>
        public static ISpell CreateSpell(IAttackableUnit owner, ISpellData data, IEquipment equipment = null)
        {
            if (data == null) return null;

            // IsNullOrEmpty treats both null and "" as no override. A name made only of spaces is
            // not empty, so it goes to the switch, matches no case and throws.
            if (string.IsNullOrEmpty(data.OverrideLogicScript))
            {
                // Only this path passes data.Clone(); the override path below passes the data
                // object itself to the spell constructor.
                return new Spell(owner, data.Clone(), equipment);
            }

            // Resolves to the private string overload because the first argument is a string, not
            // a unit.
            return CreateSpell(data.OverrideLogicScript, owner, data, equipment);
        }

        public static ISpellAction CreateSpellCustomAction(string name)
        {
            throw new NotImplementedException("Not implement spell custom action "+name);
        }

        /// <summary>
        /// Maps a class name to a constructor call by hand. A new spell class must be added as a
        /// case here before data can name it in OverrideLogicScript.
        /// </summary>
        private static ISpell CreateSpell(string className, IAttackableUnit owner, ISpellData data, IEquipment equipment = null)
        {
            // String switch matching is ordinal and case-sensitive: "fireball" matches no case and
            // throws, while "FireBall" builds a FireBall.
            switch (className)
            {
                case "FireFoxDash":
                    // Every case passes the same three arguments unchanged, so each listed class
                    // needs a constructor taking owner, data and equipment.
                    return new FireFoxDash(owner, data, equipment);
                case "ShotgunSpell":
                    return new ShotgunSpell(owner, data, equipment);
                case "ShootSpell":
                    return new ShootSpell(owner, data, equipment);
                case "CackingPunchSpell":
                    return new CackingPunchSpell(owner, data, equipment);
                case "CackingSpikeSpell":
                    return new CackingSpikeSpell(owner, data, equipment);
                case "FirefoxSkill2":
                    return new FirefoxSkill2(owner, data, equipment);
                case "BodyShield":
                    return new BodyShield(owner, data, equipment);
                case "BlockShield":
                    return new BlockShield(owner, data, equipment);
                case "FireBall":
                    return new FireBall(owner, data, equipment);
                case "IceBall":
                    return new IceBall(owner, data, equipment);
                case "ShockBall":
                    return new ShockBall(owner, data, equipment);
                case "PoisonBall":
                    return new PoisonBall(owner, data, equipment);
                case "BaseStackBuffPassiveSpell":
                    return new BaseStackBuffPassiveSpell(owner, data, equipment);
                case "Headshot":
                    return new Headshot(owner, data, equipment);
                case "MelonBossSpell01":
                    return new MelonBossSpell01(owner, data, equipment);
                case "MelonBossSpell02":
                    return new MelonBossSpell02(owner, data, equipment);
                case "MelonBossSpell03":
                    return new MelonBossSpell03(owner, data, equipment);
                case "MelonBossSpell04":
                    return new MelonBossSpell04(owner, data, equipment);
                case "MelonBossSpell05":
                    return new MelonBossSpell05(owner, data, equipment);
                case "SpawnMonsterAfterDie":
                    return new SpawnMonsterAfterDie(owner, data, equipment);
                case "ChipmunkSkill1":
                    return new ChipmunkSkill1(owner, data, equipment);
                case "ChipmunkSkill2":
                    return new ChipmunkSkill2(owner, data, equipment);
                case "JackSkill01":
                    return new JackSkill01(owner, data, equipment);
                case "JackSkill02":
                    return new JackSkill02(owner, data, equipment);
                // Suffixed names are separate labels: "MelonBossSpell05_New" builds
                // MelonBossSpell05_New, while "MelonBossSpell05" still builds MelonBossSpell05.
                case "MelonBossSpell05_New":
                    return new MelonBossSpell05_New(owner, data, equipment);
                case "CackingSkill04":
                    return new CackingSkill04(owner, data, equipment);
                case "EliteOrangeSpell01":
                    return new EliteOrangeSpell01(owner, data, equipment);
                case "EliteOrangeSpell02":
                    return new EliteOrangeSpell02(owner, data, equipment);
                case "MonsterCactus4Skill2":
                    return new MonsterCactus4Skill2(owner, data, equipment);
                case "MonsterCactus4SuicideSkill":
                    return new MonsterCactus4SuicideSkill(owner, data, equipment);
                case "JackSkill03":
                    return new JackSkill03(owner, data, equipment);
                case "BuckSkill2":
                    return new BuckSkill2(owner, data, equipment);
                case "BuckSkill3":
                    return new BuckSkill3(owner, data, equipment);
                case "WeaponKnifeSpell":
                    return new WeaponKnifeSpell(owner, data, equipment);
                case "FirefoxSkill2_New":
                    return new FirefoxSkill2_New(owner, data, equipment);
                case "JackBossSkill1":
                    return new JackBossSkill1(owner, data, equipment);
                case "JackBossSkill2":
                    return new JackBossSkill2(owner, data, equipment);
                 case "BufenoSkill01":
                    return new BufenoSkill01(owner, data, equipment);
                case "BufenoSkill02":
                    return new BufenoSkill02(owner, data, equipment);
                case "BufenoSkill03":
                    return new BufenoSkill03(owner, data, equipment);
                case "PummeSkill1":
                    return new PummeSkill1(owner, data, equipment);
                case "LySkill1":
                    return new LySkill1(owner, data, equipment);
                case "LySkill2":
                    return new LySkill2(owner, data, equipment);
                case "LySkill3":
                    return new LySkill3(owner, data, equipment);
                case "LunaSkill1":
                    return new LunaSkill1(owner, data, equipment);
                case "LunaSkill2":
                    return new LunaSkill2(owner, data, equipment);
                case "LunaSkill3":
                    return new LunaSkill3(owner, data, equipment);
                case "MadPineTreeSkill3":
                    return new MadPineTreeSkill3(owner, data, equipment);
                case "MadPineTreeSkill1":
                    return new MadPineTreeSkill1(owner, data, equipment);
                case "MadPineTreeSkill2":
                    return new MadPineTreeSkill2(owner, data, equipment);
                case "MadPineTreeSkill4":
                    return new MadPineTreeSkill4(owner, data, equipment);
                case "BomeGranadeSkill2":
                    return new BomeGranadeSkill2(owner, data, equipment);
                case "BomeGranadeSkill3":
                    return new BomeGranadeSkill3(owner, data, equipment);
                case "PineNutsSkill2":
                    return new PineNutsSkill2(owner, data, equipment);
                case "NFTPistolSpell":
                    return new NFTPistolSpell(owner, data, equipment);
                case "NFTUziSpell":
                    return new NFTUziSpell(owner, data, equipment);
                case "NFTBatonSpell":
                    return new NFTBatonSpell(owner, data, equipment);
                case "NFTDaggerSpell":
                    return new NFTDaggerSpell(owner, data, equipment);
                case "NFTNeedleSpell":
                    return new NFTNeedleSpell(owner, data, equipment);
                case "PotatoSkill":
                    return new PotatoSkill(owner, data, equipment);
                case "CococopterSkill":
                    return new CococopterSkill(owner, data, equipment);
                case "DragonFruitPhase1Skill":
                    return new DragonFruitPhase1Skill(owner, data, equipment);
                case "DragonFruitSkill1":
                    return new DragonFruitSkill1(owner, data, equipment);
                case "DragonFruitSkill2":
                    return new DragonFruitSkill2(owner, data, equipment);
                case "DragonFruitSkill3":
                    return new DragonFruitSkill3(owner, data, equipment);
                // Unknown names throw NotImplementedException with the class name in the message,
                // so a misspelt name in data fails when the spell is created.
                default:
                    throw new System.NotImplementedException("not implement spell " + className);
            }
        }
    }
}
