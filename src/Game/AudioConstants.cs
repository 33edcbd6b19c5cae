/*
 * Holds the string keys of the game's music, sound effects and character voice clips as public
 * constants, so callers refer to a sound by a checked identifier instead of retyping its key. The
 * class has no methods and no state. Each constant's value is used exactly as written, so the
 * casing and separators of each string matter.
 */
using UnityEngine;

/// <summary>
/// Every member is a const string, so each is implicitly static and read as AudioConstants.NAME
/// without an instance. Because const values are copied into the code that uses them at compile
/// time, changing a value here only reaches assemblies that are rebuilt. Being compile-time
/// constants, they can also serve as switch case labels and attribute arguments, which static
/// readonly fields cannot.
/// </summary>
public class AudioConstants {
    /// <summary>
    /// The two music keys come first; the remaining constants are effect and voice keys, grouped
    /// loosely by the object or character that makes the sound.
    /// </summary>
    public const string MUSIC_CHAPTER1_LOVE = "Music_Chapter1_Love";
    public const string MUSIC_MAINMENU = "Music_MainMenu";

    /// <summary>
    /// In this block the values use PascalCase words joined by one underscore, as in
    /// "Beehive_Moving"; the identifier is the same text in upper case with the same underscores,
    /// which makes a key easy to find from its constant and back.
    /// </summary>
    public const string BEEHIVE_MOVING = "Beehive_Moving";    
    public const string BRIDGE_FALLING = "Bridge_Falling";
    public const string BUBBLE_CATCHINGBOB = "Bubble_CatchingBob";
    public const string BUBBLE_GOODPOP = "Bubble_GoodPop";
    public const string BULLET_EXPLOSION = "Bullet_Explosion";
    /// <summary>
    /// The ground button has two separate keys, one for each direction of the switch, rather than
    /// one key for both.
    /// </summary>
    public const string BUTTONGROUND_OFF = "ButtonGround_Off";    
    public const string BUTTONGROUND_ON = "ButtonGround_On";
    public const string BUTTONUSER_DOWN = "ButtonUser_Down";
    public const string BWI_PRESS = "BWI_Press";
    public const string CIRCLE_CRASH = "Circle_Crash";
    public const string DOOR_LEFT = "Door_Left";
    public const string DOOR_OPENBYKEY = "Door_OpenByKey";    
    public const string DOOR_RIGHT = "Door_Right";

    public const string EXITDOOR_LOCKED = "ExitDoor_Locked";
    public const string EXITDOOR_OPENING = "ExitDoor_Opening";
    
    public const string FIRE_MIRROR = "Fire_Mirror";
    public const string FIRE_START = "Fire_Start";
    public const string FIREBALL_EXPLOSION = "Fireball_Explosion";
    public const string FIREBALL_FALLING = "Fireball_Falling";
    public const string FIREBALL_MIRROR = "Fireball_Mirror";
    public const string FLOWER_MOVING = "Flower_Moving";
    public const string GHOSTEXIT_HIDING = "GhostExit_Hiding";
    public const string GUN_CHARGE = "Gun_Charge";
    public const string GUN_ROTATE = "Gun_Rotate";
    public const string GUN_SHOT = "Gun_Shot";
    public const string GUNBLOCK_CRASH = "GunBlock_Crash";
    public const string HEARSE_DOWN = "Hearse_Down";
    public const string ICE_MELTS = "Ice_Melts";
    
    /// <summary>
    /// The five Int_Anim keys differ only in their digit, so code that needs the Nth one must name
    /// it explicitly; there is no array or lookup here that maps a number to a constant.
    /// </summary>
    public const string INT_ANIM1_PRESS = "Int_Anim1_Press";
    public const string INT_ANIM2_PRESS = "Int_Anim2_Press";
    public const string INT_ANIM3_PRESS = "Int_Anim3_Press";
    public const string INT_ANIM4_PRESS = "Int_Anim4_Press";
    public const string INT_ANIM5_PRESS = "Int_Anim5_Press";
    
    public const string KEY_TURNING = "Key_Turning";
    public const string LAMP_ON = "Lamp_On";
    public const string LEVERONE_DOWN = "LeverOne_Down";
    public const string MAGICBOX_DOWN = "MagicBox_Down";
    public const string PARTBRIDGE_SELECT = "PartBridge_Select";
    public const string PARTBRIDGE_SET = "PartBridge_Set";
    public const string PLANT_CATCH_BOB = "Plant_Catch_Bob";
    public const string PLANT_RELEASE_BOB = "Plant_Release_Bob";
    public const string PORTAL_FROM = "Portal_From";
    public const string PORTAL_INTO = "Portal_Into";
    public const string PRESS_SHORT = "Press_Short";
    public const string ROCKET_FALL_DOWN = "Rocket_Fall_Down";
    public const string ROCKET_LAUNCH = "Rocket_Launch";
    public const string ROTATEWHEEL_ROTATING = "RotateWheel_Rotating";
    public const string SAND_FALLING = "Sand_Falling";
    public const string SHADOW_SHOW = "Shadow_Show";
    public const string SPEAR_IMPACT = "Spear_Impact";
    public const string SPRING_ACTIVATE = "Spring_Activate";
    /// <summary>
    /// The three star keys are likewise separate constants numbered 1 to 3, and any choice between
    /// them has to be made by the caller.
    /// </summary>
    public const string STAR1_TAKE = "Star1_Take";
    public const string STAR2_TAKE = "Star2_Take";
    public const string STAR3_TAKE = "Star3_Take";
    public const string STONE_DESTROY = "Stone_Destroy";
    public const string STONE_MOVING = "Stone_Moving";
    public const string STONE_STARTMOVING = "Stone_StartMoving";
    public const string STONEHAND_PUNCH = "Stonehand_Punch";
    public const string TELEPORTING_TUBE = "Teleporting_Tube";
    public const string TRANSFORM_TOFLY = "Transform_ToFly";
    public const string TRANSFORM_TOSNAIL = "Transform_ToSnail";
    public const string TRAP_CLOSED = "Trap_Closed";
    public const string WASP_ESCAPE = "Wasp_Escape";
    public const string WATERSPLASH = "WaterSplash";
    public const string WHEEL_ROTATE = "Wheel_Rotate";
        
    
    /// <summary>
    /// The Bob group follows the same pattern, with the values carrying a "Bob_" prefix. Several
    /// identifiers here have two spaces before the equals sign, which has no effect on the value.
    /// </summary>
    public const string BOB_BEDDOWN  = "Bob_BedDown";
    public const string BOB_BURNING  = "Bob_Burning";
    public const string BOB_DIEBEEATTACK  = "Bob_DieBeeAttack";
    public const string BOB_DROWNED  = "Bob_Drowned";
    /// <summary>
    /// This value "Bob_Electroshock" is a different key from ELECTROSHOCK further down, whose value
    /// is "ElectroShock"; the two are not interchangeable.
    /// </summary>
    public const string BOB_ELECTROSHOCK  = "Bob_Electroshock";
    public const string BOB_FALLING  = "Bob_Falling";
    public const string BOB_FLAGBOBOBEESET  = "Bob_FlagBobobeeSet";
    public const string BOB_FLATTEN2  = "Bob_Flatten2";
    public const string BOB_HIDESHELL  = "Bob_HideShell";
    /// <summary>
    /// Four level-complete keys exist, numbered 1 to 4, each as its own constant.
    /// </summary>
    public const string BOB_LEVELCOMPLETE1  = "Bob_LevelComplete1";
    public const string BOB_LEVELCOMPLETE2  = "Bob_LevelComplete2";
    public const string BOB_LEVELCOMPLETE3  = "Bob_LevelComplete3";
    public const string BOB_LEVELCOMPLETE4  = "Bob_LevelComplete4";
    public const string BOB_OUTSHELL  = "Bob_OutShell";
    public const string BOB_TRANSFORMTOFLY  = "Bob_TransformToFly";
    public const string BOB_TRANSFORMTOSNAIL  = "Bob_TransformToSnail";
    public const string BOB_TURNAROUND = "Bob_TurnAround";
    
    /// <summary>
    /// The snail failure keys are numbered 1 and 2 in the same way.
    /// </summary>
    public const string SNAIL_FAIL1  = "Snail_Fail1";
    public const string SNAIL_FAIL2  = "Snail_Fail2";
    public const string ANT_SETTINGFLAG  = "Ant_SettingFlag";
    public const string BEE_FLYINGOUTFROMHIVE  = "Bee_FlyingOutFromHive";
    public const string BUMBLEBEE_BURN  = "Bumblebee_Burn";
    
    public const string CRAB_CATCHBOB  = "Crab_CatchBob";
    public const string CRAB_HIDE  = "Crab_Hide";
    public const string CRAB_SHOW  = "Crab_Show";
    public const string CROCODILE_BOBISGOINGONHIM  = "Crocodile_BobIsGoingOnHim";
    public const string CROCODILE_CATCHINGBOB  = "Crocodile_CatchingBob";
    public const string DRACULA_AWAY  = "Dracula_Away";
    public const string DRACULA_KICK  = "Dracula_Kick";
  
    public const string DRAGON_DEATH  = "Dragon_Death";
    public const string DRAGON_FIRE  = "Dragon_Fire";
    public const string DRAGON_HURT  = "Dragon_Hurt";
    
    public const string FISH_APPEARS  = "Fish_Appears";
    public const string FISH_COUGHTBOB  = "Fish_CoughtBob";
    public const string FLOWER_EAT  = "Flower_Eat";
    public const string FLOWER_HIDE  = "Flower_Hide";
    public const string FLOWER_OPEN  = "Flower_Open";
    
    public const string FROG_ABORIGENES  = "Frog_Aborigenes";
    public const string FROG_BELLOWING  = "Frog_Bellowing";
    public const string FROG_BURN  = "Frog_Burn";
    public const string FROG_CHAMPING  = "Frog_Champing";
    public const string FROG_ISFALLING  = "Frog_IsFalling";
    public const string FROG_LAUGH  = "Frog_Laugh";
    public const string FROG_SAD  = "Frog_Sad";
    public const string FROG_SCARE = "Frog_Scare";
  
    public const string GHOST_DEAD  = "Ghost_Dead";
    public const string GHOST_EATS  = "Ghost_Eats";
    public const string GHOST_INCOMING  = "Ghost_Incoming";
    public const string KVAKER_ATTACKING  = "Kvaker_Attacking";
    public const string KVAKER_COMING  = "Kvaker_Coming";
    public const string KVAKER_HITTING = "Kvaker_Hitting";
   
    public const string LIZARD_APPEARING_BUSH  = "Lizard_Appearing_Bush";
    public const string LIZARD_APPEARING_VOICE  = "Lizard_Appearing_Voice";
    public const string LIZARD_CATCHINGBOB  = "Lizard_CatchingBob";
    public const string LIZARD_HIDING = "Lizard_Hiding";
    
    public const string MINISNAIL_FALLINGDOWN = "MiniSnail_FallingDown";
    
    /// <summary>
    /// Five keys use the spelling "Sceleton_" and the next two use "Skeleton_". The two spellings
    /// are kept exactly, so a text search for either spelling finds only part of this group.
    /// </summary>
    public const string SCELETON_ATTACK  = "Sceleton_Attack";
    public const string SCELETON_BURNING  = "Sceleton_Burning";
    public const string SCELETON_DESTRUCTION  = "Sceleton_Destruction";
    public const string SCELETON_DOWN  = "Sceleton_Down";
    public const string SCELETON_GOING  = "Sceleton_Going";
    public const string SKELETON_CHATTERING  = "Skeleton_Chattering";
    public const string SKELETON_KILLINGPRESS  = "Skeleton_KillingPress";

    public const string SNAIL_FREEDOM  = "Snail_Freedom";
    public const string SNAKE_INTHEPIT  = "Snake_InThePit";
    public const string SPIDER_COUGHING  = "Spider_Coughing";
    public const string SPIDER_EATINGBOB  = "Spider_EatingBob";
    public const string SPIDER_GETTINGBOBDOWNINWEB = "Spider_GettingBobDownInWeb";
    
    public const string WORM_COUGHTBOB  = "Worm_CoughtBob";
    public const string WORM_EXPLOSION  = "Worm_Explosion";
    public const string WORM_KNOCKS = "Worm_Knocks";
    
    /// <summary>
    /// From here on, many values are lower case, some use hyphens, and a few keep mixed case, while
    /// the identifiers stay upper case. The identifier therefore does not show the value's exact
    /// form, and the value must be checked before it is reused.
    /// </summary>
    public const string ALARM  = "alarm";
    public const string ANGLE_ROTATE  = "angle_rotate";
    public const string ANIMAL2_FREEDOM  = "animal2_freedom";
    public const string ANIMAL3_FREEDOM  = "animal3_freedom";
    public const string ANT_JOYFUL  = "ant_joyful";
    public const string ANT_WHINES  = "ant_whines";
    public const string ARROW_DOOR  = "arrow_door";
    public const string ARROW_STRAW = "arrow_straw";
    
    public const string BIRD = "bird";
    public const string BOB_DRINKS  = "bob_drinks";
    public const string BOB_INLOVE   = "bob_inlove";
    public const string BOSS_LAUGHTER  = "boss_laughter";
    /// <summary>
    /// The value here is "BoxDropped" in PascalCase, although it sits among lower-case keys.
    /// </summary>
    public const string BOXDROPPED  = "BoxDropped";
    public const string BRIDGE_DOWN = "bridge_down";
    
    public const string CATER_ANGRY  = "cater_angry";
    public const string CATER_APPEARS  = "cater_appears";
    public const string CATER_FIGHTS  = "cater_fights";
    public const string CHANGE_CLOTHES  = "change_clothes";
    public const string CHAPTER_UNLOCK  = "chapter_unlock";
   
    public const string DOOR = "door";
    
    public const string ELECTROSHOCK = "ElectroShock";
    public const string ELEKTRO_ZAMIKANIE = "elektro_zamikanie";
    
    public const string FACE_PUNCH_01 = "Face_punch_01";
    
    public const string GIANT_BIRD_FLAP  = "giant_bird_flap";
    public const string GIANT_BIRD_PUNCH  = "giant_bird_punch";
    public const string GLASS_PUT = "glass_put";
    
    public const string HAMSTER_HELLO  = "hamster_hello";
    public const string HAMSTER_HURT  = "hamster_hurt";
    /// <summary>
    /// C# identifiers cannot contain a hyphen, so the "-2" in the value appears as "_2" in the
    /// name.
    /// </summary>
    public const string HAMSTER_HURT_2 = "hamster_hurt-2";
    public const string HAMSTER_LAUGHS  = "hamster_laughs";
    public const string HAMSTER_SCARED = "hamster_scared";
    
    public const string I_CHAPTER_CHANGE = "i_chapter_change";
    public const string I_HINT  = "i_hint";
    /// <summary>
    /// These three snail-window keys differ in their separators. I_SNAIL_WINDOW is
    /// "i_snail_window", written with underscores only, while the numbered ones are
    /// "i_snail-window_1" and "i_snail-window_2", with a hyphen before "window".
    /// </summary>
    public const string I_SNAIL_WINDOW_1  = "i_snail-window_1";
    public const string I_SNAIL_WINDOW_2  = "i_snail-window_2";
    public const string I_SNAIL_WINDOW  = "i_snail_window";
    public const string I_TAP  = "i_tap";
    /// <summary>
    /// The upper-window keys use hyphens between every word of the value, while the identifiers use
    /// underscores.
    /// </summary>
    public const string I_UPPER_WINDOW_APPEAR  = "i_upper-window-appear";
    public const string I_UPPER_WINDOW_DISAPPEAR = "i_upper-window-disappear";
     
    public const string ITEM_LOCKED = "item_locked";
    
    public const string LAVA_DRIPS = "lava_drips";
    public const string LIGHT_ON = "light_on";
    public const string LIGHTFALLING = "LightFalling";
    
    public const string MONEY_DROP = "money_drop";
    
    public const string OPENDOORS_STAR = "opendoors_star";
    public const string OPENSTARDOOR = "OpenStarDoor";
    
    public const string PANTS_FALL = "pants_fall";
    public const string PICK_FLAG = "pick_flag";
    public const string PIRATE_BOAT  = "pirate_boat";
    public const string PIRATE_CHEST  = "pirate_chest";
    public const string PIRATE_DIG  = "pirate_dig";
    public const string PIRATE_HI = "pirate_hi";
    public const string PUZZLE_APPEAR  = "puzzle_appear";
    public const string PUZZLE_COMPLETE  = "puzzle_complete";
    public const string PUZZLE_FIND = "puzzle_find";
    
    /// <summary>
    /// The "RH_" prefix is kept in upper case in these values, while the rest of each value is
    /// lower case.
    /// </summary>
    public const string RH_CAR  = "RH_car";
    public const string RH_SHOOTS  = "RH_shoots";
    public const string RH_TALKS  = "RH_talks";
    public const string RH_WEAPON = "RH_weapon";
    
    public const string SHOVEL_DROP = "shovel_drop";
    public const string SHUTTER_CLOSE  = "shutter_close";
    public const string SNDSECIRITY2  = "SndSecirity2";
    public const string SWITCH_YELLOWPORTAL  = "Switch_YellowPortal";
    
    public const string TRASH_DROP  = "trash_drop";
    public const string TREE_BREAKS  = "tree_breaks";
    /// <summary>
    /// The value is "TV-loop", with upper-case letters and a hyphen, while the identifier is
    /// TV_LOOP.
    /// </summary>
    public const string TV_LOOP = "TV-loop";
    
    public const string VAC_CLEANER = "vac_cleaner";
    public const string VALVE = "valve";
    
    public const string WARDROBE_ENTER  = "wardrobe_enter";
    public const string WIN_SCREEN = "win_screen";
    public const string WIN_SCREEN_BUTTONS  = "win_screen_buttons";
    public const string WIN_SCREEN_COSTUME  = "win_screen_costume";
    public const string WIN_SCREEN_PUZZLE = "win_screen_puzzle";
    public const string STONEDOOR_RIGHT = "StoneDoor_right";
    
    /// <summary>
    /// The values in this last group have no separator at all, as in "BobIsFrozen", and some carry
    /// a numeric suffix directly, as in "SndSnowBlock2".
    /// </summary>
    public const string BOBISFROZEN = "BobIsFrozen";
    public const string FREEZER = "Freezer";
    public const string FROGISSHOUTING = "FrogIsShouting";
    public const string GRINCHBREAKSICE = "GrinchBreaksIce";
    public const string GRINCHHIT = "GrinchHit";
    public const string GROUNDISBROKEN = "GroundIsBroken";
    public const string HOCKEYSTICK = "Hockeystick";
    public const string SNDSNOWBLOCK = "SndSnowBlock";
    public const string SNDSNOWBLOCK2 = "SndSnowBlock2";
    public const string SNOWDROPPEDONBOB = "SnowDroppedOnBob";
    public const string SNOWISREMOVED = "SnowIsRemoved";
    public const string SNOWISREMOVED2 = "SnowIsRemoved2";
    
    /// <summary>
    /// The identifier says TENTDRESSES but the value is "bob_dresses", so callers using this
    /// constant get "bob_dresses".
    /// </summary>
    public const string BOB_TENTDRESSES = "bob_dresses";
}
