/*
 * Static settings read across the game: frame rate, socket state codes, scene names, the screen
 * aspect ratio, fixed durations, training level data, and the tables that map sound and music enum
 * values to clip names. SoundManager puts Audio/ in front of these clip names when it loads them
 * through Resources.Load.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDefine
{
	public static int GameFrameRate = 60;

	/// <summary>
	/// These are distinct integer codes for socket states, with 0 meaning OK.
	/// </summary>
	public static int SocketStateOK = 0;
	public static int SocketStateTimeOut = 1;
	public static int SocketStateDisconnected = 2;
	public static int SocketStatePacketWrong = 3;
	public static int SocketStateError = 4;

	public static string SceneNameLogin = "LoginScene";
	public static string SceneNameUI = "MainUIScene";
	public static string SceneNameGamePlay = "GamePlayScene";

	/// <summary>
	/// This is computed once, when the class is first used, so a later change in screen size is not
	/// picked up; e.g. 1920 by 1080 gives about 1.778. The 1f forces float division, which would
	/// otherwise cut the integer result down to 1.
	/// </summary>
	public static float ratio = Screen.width * 1f / Screen.height;

	public static int BATH_MOVIE_DURATION = 47;
	public static int FEED_MOVIE_DURATION = 56;
	public static int CURE_MOVIE_DURATION = 98;
	public static int TOILET_MOVIE_DURATION = 21;

	/// <summary>
	/// TrainingLevels, TrainingDesc and TrainingTypeNames each hold four entries, so one index can
	/// be used across all three.
	/// </summary>
	public static int[] TrainingLevels = new int[]{2,4,6,7};
	public static string[] TrainingDesc = new string[]{"让恰比学会回应“你好”","让恰比为你表演“唱歌”吧","让恰比在你的命令下“睡觉”吧","让恰比做身体运动"};
	public static string[] TrainingTypeNames = new string[]{"你好","唱歌","睡觉","运动"};

	/// <summary>
	/// Each value is a clip name under a Resources Audio folder, looked up by GetSoundAudioClip
	/// through the indexer. NONE and the SOUND_FIRE_TYPE, SOUND_FIRE_9_EXP and SOUND_BOSS_APPEAR
	/// members have no entry, so asking for any of them throws KeyNotFoundException.
	/// </summary>
	public static Dictionary<SoundManager.SoundType,string> soundKeyList = new Dictionary<SoundManager.SoundType, string>
	{
		{SoundManager.SoundType.SOUND_OPEN_LID,"LidOpen"},
		{SoundManager.SoundType.SOUND_FLUSH_TOILET,"Flush"},
		{SoundManager.SoundType.SOUND_FRESH_AIR,"AirFresh"},
		{SoundManager.SoundType.SOUND_TOILET_DROP,"ToiletDrop"},
		{SoundManager.SoundType.SOUND_AR_SCAN_SUCCESS,"ARScanSuccess"},
		{SoundManager.SoundType.SOUND_COMBINE_THUMB,"ThumbCombine"},
		{SoundManager.SoundType.SOUND_AR_SCAN,"ARScan"},
		{SoundManager.SoundType.SOUND_LETTER_PICK,"LetterPick"},
		{SoundManager.SoundType.SOUND_SUCCESS_NAME,"NameSuccess"},
		{SoundManager.SoundType.SOUND_RECORD_SUCC,"RecordSucc"},
		{SoundManager.SoundType.SOUND_BUTTON,"Button"},
		{SoundManager.SoundType.SOUND_FEED_OUT_WINDOW,"FeedOutWindow"},
		{SoundManager.SoundType.SOUND_FEED_SUCCESS_PAY,"PaySuccess"},
		{SoundManager.SoundType.SOUND_FEED_SCALE,"ScaleChange"},
		{SoundManager.SoundType.SOUND_FEED_FALL,"FoodFall"},
		{SoundManager.SoundType.SOUND_GAIN_ITEM,"GainItem"},
		{SoundManager.SoundType.SOUND_BITE,"Bite"},
		{SoundManager.SoundType.SOUND_EAT_FOOD,"EatFood"},
		{SoundManager.SoundType.SOUND_SUCK,"Suck"},
		{SoundManager.SoundType.SOUND_EAT_TOUGH_FOOD,"EatToughFood"},
		{SoundManager.SoundType.SOUND_REBOUND_FOOD,"FoodRebound"},
		{SoundManager.SoundType.SOUND_REBOUND_GLASS,"GlassRebound"},
		{SoundManager.SoundType.SOUND_REBOUND_TOUGH_STUFF,"ToughStuffRebound"},
		{SoundManager.SoundType.SOUND_REBOUND_BALL,"BallRebound"},
		{SoundManager.SoundType.SOUND_Collide_SOFT_STUFF,"SoftStuffCollide"},
		{SoundManager.SoundType.SOUND_BATH_JIAOSHIGUN,"JiaoshiGun"},
		{SoundManager.SoundType.SOUND_BATH_THROW,"ThrowToStove"},
		{SoundManager.SoundType.SOUND_BATH_STOVE_BUBBLE,"StoveBubble"},
		{SoundManager.SoundType.SOUND_BATH_BUBBLE_SHOOT,"BubbleGunShoot"},
		{SoundManager.SoundType.SOUND_BATH_FLUSH_SHOOT,"FlushGunShoot"},
		{SoundManager.SoundType.SOUND_BATH_STAR_BLINK,"StarBlink"},
		{SoundManager.SoundType.SOUND_BATH_BUBBLE_BOOM,"BubbleBoom"},
		{SoundManager.SoundType.SOUND_BATH_STOVE_BOOM,"StoveBoom"},
		{SoundManager.SoundType.SOUND_BATH_FAZHEN_START,"FazhenStart"},
		{SoundManager.SoundType.SOUND_BATH_FAZHEN_LIGHT,"FazhenLight"},
		{SoundManager.SoundType.SOUND_BATH_ENERGYBALL_IN,"EnergyInBubbleGun"},
		{SoundManager.SoundType.SOUND_CURE_BLINK,"Blink"},
		{SoundManager.SoundType.SOUND_CURE_MASK,"MaskAppear"},
		{SoundManager.SoundType.SOUND_CURE_FONT_PARTICLE,"FontParticle"},
		{SoundManager.SoundType.SOUND_CURE_GUN_SUCTION,"CureGunSuction"},
		{SoundManager.SoundType.SOUND_CURE_ENERGY_IN,"EnergyInCureGun"},
		{SoundManager.SoundType.SOUND_CURE_SHOOT_ENERGY,"CureGunShoot"},
		{SoundManager.SoundType.SOUND_FONT,"FontAppear"},
		{SoundManager.SoundType.SOUND_CURE_STARTMAGIC,"CureStartMagic"},
		{SoundManager.SoundType.SOUND_MAIN_ENERGY_RISE,"EnergyRise"},
		{SoundManager.SoundType.SOUND_MAIN_ENERGY_FULL,"EnergyFull"},
		{SoundManager.SoundType.SOUND_BTN_BLINK,"ButtonBlink"},
		{SoundManager.SoundType.SOUND_EGG_APPEAR,"EggAppear"},
		{SoundManager.SoundType.SOUND_TUTORIAL,"TutorialClickOrDrag"},
		{SoundManager.SoundType.COMMON_CONFIRM,"CommonConfirm"},
		{SoundManager.SoundType.COMMON_SELECT,"CommonSelect"},
	};

	/// <summary>
	/// GetBgmAudioClip reads this table, while PlayingBackMusic indexes the bgmList inspector list
	/// by the enum value instead. Several types share one clip name and so load the same clip, and
	/// NONE has no entry.
	/// </summary>
	public static Dictionary<SoundManager.BgmType,string> BgmKeyList = new Dictionary<SoundManager.BgmType, string>
	{
		{SoundManager.BgmType.BGM_LOGIN,"mc00000"},
		{SoundManager.BgmType.BGM_MAIN,"mc00001"},
		{SoundManager.BgmType.BGM_FOOD,"mc00003"},
		{SoundManager.BgmType.BGM_HATCH,"mc00002"},
		{SoundManager.BgmType.BGM_TOY,"mc00002"},
		{SoundManager.BgmType.BGM_SETTING,"mc00002"},
		{SoundManager.BgmType.BGM_HELP,"mc00002"},
		{SoundManager.BgmType.BGM_MESSAGE,"mc00002"},
	};
}
