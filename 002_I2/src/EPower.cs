/*
 * Identifies every power by a fixed integer, with NONE at 0 and values running without gaps up to
 * 157, for 158 members in all. Other save and quest structs store it directly, such as
 * InventoryData.m_EquippedPowerList, PowerProgressionData.m_Power and
 * PowerQuestData.m_PowerRequired.
 */
using UnityEngine;

public enum EPower
{
    /// <summary>
    /// As 0, NONE is what default(EPower) and every element of a newly allocated EPower array hold
    /// until assigned.
    /// </summary>
    NONE = 0,
    /// <summary>
    /// Faire tomber la foudre
    /// </summary>
    THUNDERSHOCK = 1,
    //fracasser le sol
    FIST_SMASH = 2,
    /// <summary>
    /// Creer un tornadot de feu
    /// </summary>
    FIRE_TORNADO = 3,
    /// <summary>
    /// Qui renvoi les atatques activate sur le Shield
    /// </summary>
    REFLECTIVE_SHIELD = 4,
    /// <summary>
    /// Vitesse augmenté pour une certaine période
    /// </summary>
    HASTE = 5,
    /// <summary>
    /// Vague d'eau détruit tout sur son passage
    /// </summary>
    SEA_DRAGON = 6,
    /// <summary>
    /// Each member carries an explicit value, so moving lines leaves the numbers unchanged, but
    /// editing a value makes any stored integer read back as a different power; for example, a
    /// saved 7 would no longer mean MIGHT_OF_THE_MAGICIAN.
    /// </summary>
    MIGHT_OF_THE_MAGICIAN = 7,
    ULTRA_ARMOUR_AWESOME_SAUCE = 8,
    FLIGHT_OF_THE_PHOENIX = 9,
    CLONING = 10,
    DAZZLING_HERO = 11,
    ROARING_RIGHTEOUSNESS = 12,
    AVENGING_ULTRA_ARMOR = 13,
    /// <summary>
    /// Heal Power
    /// </summary>
    MAJESTIC_BENEVOLENCE = 14,
    /// <summary>
    /// From here each value is one more than the line above: ROLLING_FIREBALL 15, BLADE_OF_BRAVERY
    /// 16, and so on up to 157.
    /// </summary>
    ROLLING_FIREBALL = 15,
    BLADE_OF_BRAVERY = 16,
    DRAGON_OF_JUSTICE = 17,
    PIRANHA_BITE = 18,
    HAMMER_TIME = 19,
    SWORD_TORNADO = 20,
    GLOBLIN_ATTACK = 21,
    SLIME_BLAST = 22,
    ARROW_STRIKE = 23,
    TRACTOR_BEAM = 24,
    NEXO_BLADE = 25,
    BACKLASH_LIGHTNING = 26,
    GROUND_POUND = 27,
    BANANA_BOMB = 28,
    TARGET_BLASTER = 29,
    PHOENIX_BLAZE = 30,
    JUNGLE_DRAGON = 31,
    FORCE_FIELD = 32,
    STRONGHOLD_OF_RESOLUTION = 33,
    RAGING_RALLY = 34,
    MAGNETIZE = 35,
    STONE_STUN = 36,
    STORM_DRAGON = 37,
    DYNAMIGHTY = 38,
    INCINERATE = 39,
    SPIRIT_VORTEX = 40,
    FOUL_STEAM = 41,
    GIANT_GROWTH = 42,
    CLAPPER_CLAW = 43,
    HAWK_HOLLER = 44,
    MACE_RAIN = 45,
    LAVA_DRAGON = 46,
    TAKE_OFF = 47,
    RUSHING_STRIKE = 48,
    ICE_DRAGON = 49,
    BACK_FIRE = 50,
    TIME_BREACH = 51,
    VENOM_BITE = 52,
    EGG_OF_DOOM = 53,
    ROCK_RIPPER = 54,
    SWIFT_STING = 55,
    ALLIANCE_OF_THE_FORTREX = 56,
    STARFALL = 57,
    POWER_OF_UNITED_KNIGHTS = 58,
    LION_OF_BRAVERY = 59,
    SHIELD_OF_SCHOOLING = 60,
    ADRENALINE_RUSH = 61,
    GAUNTLET_OF_TRUTH = 62,
    BOMB_BLAST = 63,
    MOTH_SWARM = 64,
    UNUSED_0 = 65,
    MECH_MASTER = 66,
    CHICKEN_POWER = 67,
    CHARGING_ATTACK = 68,
    MIGHTINESS = 69,
    FLAME_WRECK = 70,
    BULLFROG_SUPERBOUND = 71,
    BOOMERANG = 72,
    TOXIC_STING = 73,
    END_OF_TIME = 74,
    MINIFY_SURPRISE = 75,
    DOWNSIZER = 76,
    ROCKETSHIP = 77,
    MIGHTY_PEN = 78,
    BEAM_JUMP = 79,
    GREATEST_HITS = 80,
    WHIPLASH = 81,
    DARK_DROP = 82,
    VEIL_OF_CONCEALMENT = 83,
    CLOVER_OF_MISFORTUNE = 84,
    BONKERS_BEANS = 85,
    DISCO_FRENZY = 86,
    SABER_SLASH = 87,
    SILVER_WHIP = 88,
    WILD_BOAR = 89,
    PRISM_OF_CLARITY = 90,
    WASP_MISSILE = 91,
    UNDER_WOE = 92,
    CROC_TEARS = 93,
    HYPER_KICK = 94,
    POISON_BURST = 95,
    POWER_PLANT = 96,
    SIDEKICK = 97,
    ICE_RAIN = 98,
    FORMATION_OF_FORTITUDE = 99,
    SOARING_EAGLE = 100,
    UNUSED_1 = 101,
    GIGGLING_ULTRA_ARMOR = 102,
    SHIP_WRECKER = 103,
    CHAMPION_OF_CHIVALRY = 104,
    MANOWAR = 105,
    ANVIL_OF_TROUBLE = 106,
    SHADOW_SNAIL = 107,
    SPIN_DRIFTER = 108,
    DAZZLING_LURE = 109,    
    STONE_BURST = 110,
    ICE_BURST = 111,
    MAGMA_BURST = 112,
    LIGHT_BURST = 113,
    ULTRA_ARMOR_ACTIVATE = 114,
    MAGIC_ANTI_EVIL_ULTRA_ARMOR_UPGRADE = 115,
    SAND_TORNADO = 116,
    BROCOLI_TORNADO = 117,
    SPARROW_TORNADO = 118,
    GRIFFON_OF_GRACIOUSNESS = 119,
    CHIMERA_OF_COURTESY = 120,
    BEETLE_BOMB = 121,
    SILK_SPIDER = 122,
    FIREFLIES = 123,
    ROCK_N_ROLL = 124,
    SKUNK_STENCH = 125,
    SOUR_STRIKE = 126,
    GLORY_OF_KNIGHTON = 127,
    SWORD_OF_STRENGTH_AND_SUPREMACY = 128,
    CYCLONIC_STRIKE = 129,
    ZAP_ZAP = 130,
    BAD_BOILS = 131,
    BROOM_OF_DOOM = 132,
    ORDER_OF_THE_KNIGHTS_CODE = 133,
    FLASH_CANNON = 134,
    ALL_UNRELEASED_POWER = 135,
    RAPTOR_BITE = 136,
    GAZE_OF_THE_GORGON = 137,
    ROYAL_BRAWL = 138,
    ATOMIC_ACORN = 139,
    PINBALL_MAGICIAN = 140,
    GOO_GEYSER = 141,
    MOUSE_TRAP = 142,
    BRAINFREEZE = 143,
    BROCCOLI_TORNADO = 144,
    IRON_HAIR = 145,
    SHARK_ATTACK = 146,
    GLOBE_OF_LIGHT = 147,
    WATER_WALL = 148,
    WALL_BLOCK = 149,
    QUAKE_BALL = 150,
    DRAINING_SCARF = 151,
    STONE_SPIKE = 152,
    GOLDEN_TOUCH = 153,
    WHIRLWIND = 154,
    STAMPEDE = 155,
    ROCK_THROW = 156,
    /// <summary>
    /// MONSOON_STORM at 157 is the largest value; a member added after it without an initializer
    /// would take 158.
    /// </summary>
    MONSOON_STORM = 157, 
}
