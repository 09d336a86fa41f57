// The main scene, made in code: each object the scene held is built inactive, given its components and
// fields, then woken in order as a scene load does. No art exists: serialised references the scene
// would have set get blank placeholder objects named after their fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using I2.Loc;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Most tables below are rows of space-separated words that Content and Build split with Split(' ')
/// and read by column position, so a word may hold no space; an extra column on a row is read only
/// where a table's own format names optional parts.
/// </summary>
public static class MainScene
{
	// The scene's managers, woken in this order
	static readonly Type[] Managers = {
		typeof(FileManager_Local), typeof(SaveGameManager), typeof(LocManager), typeof(OnlineClient), typeof(OnlineManager),
		typeof(AnalyticsManager_Countly), typeof(AdManager_UnityAds), typeof(StoreManager_Android), typeof(KTManager), typeof(KTReward),
		typeof(SDKCallBack), typeof(BundleManager), typeof(SoundManager), typeof(MainCamera), typeof(ScreenTransitionManager),
		typeof(SerialisationManager), typeof(PhysicsManager), typeof(ItemManager), typeof(RankManager), typeof(ChallengeManager),
		typeof(LeaderboardManager), typeof(MissionManager), typeof(TutorialManager), typeof(Yodo1TutorialManager), typeof(TrickShotManager),
		typeof(ScreenshotManager), typeof(CommentManager), typeof(GameManager), typeof(NetManager), typeof(NetServer), typeof(NetClient),
		typeof(NetDiscovery), typeof(StuntManager), typeof(CollectableManager), typeof(GUIWorldHub), typeof(GUIWorldHubAnchor),
		typeof(GUIScreenManager),
	};

	// Items by set: "set Type name icon coinCost tokenCost [id:productId] [req:requiredItem] [give:rewardItem,...] [field=number] [hidden]"; the first of a set is its default;
	// products that other screens sell are hidden from the shop
	static readonly string[] Items = {
		"avatar Item avatar_male gui_item_avatar_male 0 0 req:costume_male", "avatar Item avatar_yeti gui_item_avatar_yeti 0 0 req:costume_yeti", "avatar Item avatar_female gui_item_avatar_female 0 0 req:costume_female",
		"costume Item_Costume costume_male gui_item_costume_male 0 0", "costume Item_Costume costume_female gui_item_costume_female 0 0", "costume Item_Costume costume_yeti gui_item_costume_yeti 2000 0",
		"equipment Item_Equipment equipment_skis gui_item_skis 0 0", "equipment Item_Equipment equipment_snowboard gui_item_snowboard 0 0", "equipment Item_Equipment equipment_sled gui_item_sled 0 20",
		"vehicle Item_Equipment vehicle_snowmobile gui_item_snowmobile 0 0", "vehicle Item_Equipment vehicle_buggy gui_item_buggy 5000 0",
		"booster Item_CoinMagnet Item_Booster_CoinMagnet gui_item_magnet 500 0", "booster Item_SuperBlueBoost Item_Booster_SuperBlueBoost gui_item_blue_boost 1000 0",
		"product Item_TokenPack token_pack_1 gui_item_tokens_1 0 0 id:product_token_1", "product Item_TokenPack token_pack_2 gui_item_tokens_2 0 0 id:product_token_2",
		"product Item_CoinPack coin_pack_1 gui_item_coins_1 0 0 id:product_coin_1", "product Item_CoinPack coin_pack_2 gui_item_coins_2 0 0 id:product_coin_2",
		"product Item_TokenPack relive gui_item_relive 0 0 id:product_relive tokenCount=0 hidden", "product Item_CoinPack redemption gui_item_redemption 0 0 id:product_redemption hidden",
		"product Item_Product_Fresh_gift fresh_gift gui_item_gift 0 0 id:product_fresh hidden", "product Item_Product_Daily_gift daily_gift gui_item_gift 0 0 id:product_daily_gift hidden",
		"product Item_Product_Nobility_gift nobility_gift gui_item_gift 0 0 id:product_nobility_gift hidden",
		"product Item_Product_Fresh_gift map_1 gui_item_map 0 0 id:product_map_1 give:Mission_Main_JurassicLark tokenCount=0 coinsCount=0 hidden", "product Item_Product_Fresh_gift map_2 gui_item_map 0 0 id:product_map_2 give:Mission_Main_TwisterCanyon tokenCount=0 coinsCount=0 hidden",
		"product Item_Product_Fresh_gift map_gift_48 gui_item_map 0 0 id:product_map_gift_48 give:Mission_Main_JurassicLark hidden", "product Item_Product_Fresh_gift map_gift_52 gui_item_map 0 0 id:product_map_gift_52 give:Mission_Main_TwisterCanyon hidden",
	};

	// Missions: "list Type name location coinCost tokenCost"; main ones get medals and challenges
	static readonly string[] Missions = {
		"main Mission_Escape Mission_Main_PenguinPeaks location_penguin_peaks 0 0", "main Mission_Escape Mission_Main_JurassicLark location_jurassic_lark 5000 0",
		"main Mission_Escape Mission_Main_TwisterCanyon location_twister_canyon 10000 0",
		"credits Mission_Credits Mission_Special_Credits location_penguin_peaks 0 0", "multiplayer Mission_MultiplayerPointRush Mission_Multiplayer_PointRush location_penguin_peaks 0 0",
		"multiplayer Mission_MultiplayerChallengeAttack Mission_Multiplayer_ChallengeAttack location_penguin_peaks 0 0",
		"event Mission_Escape Mission_Event_YetiRun location_penguin_peaks 0 0",
	};
	// Medals of a main mission: "name score stars"; its challenges: "Type description"
	static readonly string[] Medals = { "bronze 1000 1", "silver 2500 1", "gold 5000 1" };
	/// <summary>
	/// Each main mission gets one challenge of each row, made under the prefab root and named
	/// mission plus type, e.g. "Mission_Main_PenguinPeaks_Challenge_Distance"; its icon is
	/// "gui_challenge_" plus the lower-cased type.
	/// </summary>
	static readonly string[] Challenges = { "Challenge_Distance CHALLENGE_DISTANCE", "Challenge_Backflip CHALLENGE_BACKFLIP" };
	// The challenges a versus mission deals out, in order: "mission Type description startTime activeDuration failOnComplete"
	// (not Challenge_Die: it counts the avalanche's kills, and a versus run has no avalanche)
	static readonly string[] VersusChallenges = {
		"Mission_Multiplayer_ChallengeAttack Challenge_Distance CHALLENGE_DISTANCE 5 25 false", "Mission_Multiplayer_ChallengeAttack Challenge_Backflip CHALLENGE_BACKFLIP 0 15 false",
	};
	/// <summary>
	/// "name starsToComplete": each row becomes a RankDescriptor whose rewards start as an empty
	/// array; RankRewards then fills the first three by name, so RANK_4 keeps no reward.
	/// </summary>
	static readonly string[] Ranks = { "RANK_1 3", "RANK_2 4", "RANK_3 5", "RANK_4 6" };
	// The coins completing a rank gives: "rank coins"
	static readonly string[] RankRewards = { "RANK_1 500", "RANK_2 1000", "RANK_3 1500" };
	// Starting mounts besides a main mission's first: "mission name startingMountName requiredStars"; main missions' starting boosters
	static readonly string[] StartingMounts = { "Mission_Main_JurassicLark mount_sled sled 2", "Mission_Main_TwisterCanyon mount_sled sled 4", "Mission_Special_Credits mount_none none 0" };
	/// <summary>
	/// "mission booster...": each booster word is looked up by object name among the made
	/// components, so it has to match an Items row's name, and those boosters exist once Items has
	/// been read.
	/// </summary>
	static readonly string[] StartingBoosters = { "Mission_Main_PenguinPeaks Item_Booster_CoinMagnet Item_Booster_SuperBlueBoost", "Mission_Main_JurassicLark Item_Booster_CoinMagnet Item_Booster_SuperBlueBoost", "Mission_Main_TwisterCanyon Item_Booster_CoinMagnet Item_Booster_SuperBlueBoost" };
	// A main mission's chain of coins: where each coin lies from the chain's ground point, along the ground's slope
	static readonly Vector2[] Coins = { new Vector2(0f, 0.7f), new Vector2(3f, -0.2f), new Vector2(6f, -1.1f), new Vector2(9f, -2f), new Vector2(12f, -2.9f) };
	// The players' tricks, one a swipe direction: "direction animation"; the stunts that score: "Type"
	static readonly string[] Tricks = { "Left trick_grab", "Right trick_spread", "Up trick_tuck", "Down trick_lean" };
	/// <summary>
	/// Each type is made as a child of the StuntManager, named after its type; a name TypeNamed
	/// cannot find would leave no type to make.
	/// </summary>
	static readonly string[] Stunts = { "Stunt_Backflip", "Stunt_Trick" };
	// A crashed rider's drag, so it slides to a stop; the speed a rider starts with, down the slope ahead of the threat
	const float TumbleDrag = 1f;
	/// <summary>
	/// The y is the x times the ground's slope: Ground falls 30300 over 101000, a slope of -0.3,
	/// and 14 × -0.3 = -4.2, so the start speed runs along the ground.
	/// </summary>
	static readonly Vector2 StartVelocity = new Vector2(14f, -4.2f);
	// The credits run's entries: "offset text"
	static readonly string[] CreditEntries = { "0 CREDITS_GAME", "60 CREDITS_CODE", "120 CREDITS_THANKS" };
	// The second chance a relive gives: a mount of this player, lit
	const string RelivePlayer = "player_skis";
	/// <summary>
	/// "set texture description": rows are grouped by their first word in the order they first
	/// appear, so "controls" becomes a page set of two pages and "threats" a set of one.
	/// </summary>
	static readonly string[] TutorialPages = { "controls gui_tutorial_jump TUTORIAL_JUMP", "controls gui_tutorial_flip TUTORIAL_FLIP", "threats gui_tutorial_avalanche TUTORIAL_AVALANCHE" };
	/// <summary>
	/// "units singular plural": the first word is parsed as a LeaderboardUnits name, so it has to
	/// match that enum; the other two are terms of Texts.
	/// </summary>
	static readonly string[] UnitStrings = { "Point POINT POINTS", "Metre METRE METRES", "Second SECOND SECONDS" };

	// Hub buttons: "Type name screen background"
	static readonly string[] HubButtons = {
		"GUIButton_WorldHubObject MapButton GUIScreen_HubMainMissions map", "GUIButton_WorldHubObject ShopButton GUIScreen_HubShop shop",
		"GUIButton_WorldHubObject ProfileButton GUIScreen_HubProfile profile", "GUIButton_WorldHubObject PhotosButton GUIScreen_HubPhotos photos",
		"GUIButton_PushHubScreen SettingsButton GUIScreen_HubSettings settings", "GUIButton_PushHubScreen NewsButton GUIScreen_HubNews news",
		"GUIButton_PushHubScreen SupportButton GUIScreen_HubSupport overlay", "GUIButton_PushHubScreen TutorialsButton GUIScreen_Tutorials overlay",
	};
	// The pieces each screen shows while open: "screen piece..."
	static readonly string[] ScreenPieces = {
		"GUIScreen_Hub GUIPiece_Hub GUIPiece_HubCoinCount GUIPiece_HubTokenCount",
		"GUIScreen_Game GUIPiece_GameScore GUIPiece_GameDistance GUIPiece_GameCoinCount GUIPiece_GameNotification GUIPiece_GameChallengeList GUIPiece_GameProp GUIPiece_GamePauseToggle",
		"GUIScreen_GameOver GUIPiece_GameCoinCount",
		"GUIScreen_HubSupport GUIPiece_HubCoinCount GUIPiece_HubTokenCount",
	};
	// Shop tabs: "icon itemSet..."
	static readonly string[] ShopTabs = { "gui_tab_costumes costume avatar", "gui_tab_equipment equipment vehicle", "gui_tab_boosters booster", "gui_tab_products product" };
	// Nodes of the map model: "name [component]", and camera_ and location_ nodes for each main mission
	static readonly string[] MapNodes = { "camera", "camera_none", "camera_offset Camera", "camera_intro" };
	/// <summary>
	/// "name term": each becomes a support category whose text is the term.
	/// </summary>
	static readonly string[] SupportCategories = { "bug SUPPORT_BUG", "purchase SUPPORT_PURCHASE", "other SUPPORT_OTHER" };
	/// <summary>
	/// Each of these screens gets the hub title, coin count and token count pieces, added after
	/// ScreenPieces' rows; the support screen is absent here because ScreenPieces gives it its own
	/// pieces.
	/// </summary>
	static readonly string[] HubScreens = { "GUIScreen_HubShop", "GUIScreen_HubProfile", "GUIScreen_HubPhotos", "GUIScreen_HubSettings", "GUIScreen_HubNews", "GUIScreen_HubVersus" };
	// Labels of a fixed term, which the settings refresh on a language change: "owner name term" (the support screen has its own title)
	static readonly string[] TermLabels = { "GUIScreen_HubSupport titleLabel SUPPORT_TITLE" };
	/// <summary>
	/// Only the names matter: each becomes a background entry, and the HubButtons rows name one of
	/// them in their last column.
	/// </summary>
	static readonly string[] Backgrounds = { "overlay", "map", "shop", "profile", "photos", "news", "settings", "versus" };
	// Languages with font settings
	static readonly string[] Languages = { "English", "Chinese (PRC)" };
	// The ground each location carries: one long straight downhill edge, on the layer of the players' ground mask
	static readonly Vector2[] Ground = { new Vector2(-1000f, 299f), new Vector2(100000f, -30001f) };
	// Versus: the points that win, and a chain of this many points laid along the ground
	const int PointsToWin = 10;
	/// <summary>
	/// The point rush's chain holds points 0 to 4, one unit apart along x, each half a unit above
	/// the ground line.
	/// </summary>
	const int PointChainLength = 5;
	// Texts of the terms the title, the hub and the runs show ({0} where the code fills in a value): "TERM|text in each language, as Languages lists them"
	static readonly string[] Texts = {
		"TITLE_EXIT|Exit|退出", "TITLE_ABOUT|About|关于", "TITLE_SHOP|Shop|商店", "TITLE_VERSUS|Versus|对战", "TITLE_MOREGAME_ANDROID|More games|更多游戏",
		"VALDEDOR_HELP_VERSION_DES|Version {0}|版本 {0}",
		"Gift_QGiftBag|Gift bag|礼包", "Gift_LuxuryGiftBag|Luxury gift bag|豪华礼包", "Gift_DayGiftBag|Daily gift bag|每日礼包",
		"MAP_GIFTBOX|Map gift|地图礼包", "GOLDEN_GIFTBOX|Golden gift|黄金礼包",
		"REWARD_VIDEO_SUCCESS|Thanks for watching|感谢观看", "REWARD_VIDEO_FAIL|The video did not finish|视频未看完", "NONE_VIDEO|No video right now|暂时没有视频",
		"TUTORIAL_JUMP|Tap to jump|点击跳跃", "TUTORIAL_FLIP|Hold to flip|按住翻转", "TUTORIAL_AVALANCHE|Outrun the avalanche|躲开雪崩", "TUTORIAL_CLICK_TO_JUMP|Tap to jump|点击跳跃",
		"MISSION_MAIN_PENGUINPEAKS|Penguin Peaks|企鹅峰", "MISSION_MAIN_JURASSICLARK|Jurassic Lark|侏罗纪之旅", "MISSION_MAIN_TWISTERCANYON|Twister Canyon|旋风峡谷", "MISSION_EVENT_YETIRUN|Yeti Run|雪人快跑",
		"MISSION_MAIN_PENGUINPEAKS_DESCRIPTION|Where every rider starts: gentle slopes and penguins|每位滑雪者的起点：平缓的雪坡和企鹅",
		"MISSION_MAIN_JURASSICLARK_DESCRIPTION|Ski through a valley that time forgot|滑过被时间遗忘的山谷",
		"MISSION_MAIN_TWISTERCANYON_DESCRIPTION|Steep walls and wild winds|陡峭的崖壁和狂风",
		"MEDAL_BRONZE|Bronze|铜牌", "MEDAL_SILVER|Silver|银牌", "MEDAL_GOLD|Gold|金牌", "PERSONAL_BEST|Your best|个人最佳", "ON_MISSION_NAME|on {0}|{0}中",
		"RANK_1|Beginner|新手", "RANK_2|Skier|滑雪者", "RANK_3|Expert|高手", "RANK_4|Legend|传奇",
		"POINT|point|分", "POINTS|points|分", "METRE|metre|米", "METRES|metres|米", "SECOND|second|秒", "SECONDS|seconds|秒", "TRICK|Trick|花式", "BACKFLIP|Backflip|后空翻",
		"CREDITS_GAME|A downhill ski game|一款下坡滑雪游戏", "CREDITS_CODE|Made by the game's team|由游戏团队制作", "CREDITS_THANKS|Thanks for playing|感谢游玩",
		"COSTUME_MALE|Ski Boy|滑雪男孩", "COSTUME_FEMALE|Ski Girl|滑雪女孩", "COSTUME_YETI|Yeti|雪怪", "ERROR_CODE|Error: {0}|错误：{0}", "SUPPORT_TITLE|Support|客服",
		"COSTUME|Costumes|服装", "AVATAR|Avatars|头像", "EQUIPMENT|Equipment|装备", "VEHICLE|Vehicles|载具", "BOOSTER|Boosters|道具", "PRODUCT|Store|商城",
		"COSTUME_MALE_DESCRIPTION|Ready for any slope|随时准备征服雪坡", "COSTUME_FEMALE_DESCRIPTION|Fast and fearless|又快又无畏", "COSTUME_YETI_DESCRIPTION|Big, white and furry|又大又白又毛茸茸",
		"AVATAR_MALE|Ski Boy|滑雪男孩", "AVATAR_FEMALE|Ski Girl|滑雪女孩", "AVATAR_YETI|Yeti|雪怪",
		"AVATAR_MALE_DESCRIPTION|The ski boy's face|滑雪男孩的头像", "AVATAR_FEMALE_DESCRIPTION|The ski girl's face|滑雪女孩的头像", "AVATAR_YETI_DESCRIPTION|The yeti's face|雪怪的头像",
		"EQUIPMENT_SKIS|Skis|双板", "EQUIPMENT_SNOWBOARD|Snowboard|单板", "EQUIPMENT_SLED|Sled|雪橇",
		"EQUIPMENT_SKIS_DESCRIPTION|Two skis for every slope|适合各种雪坡的双板", "EQUIPMENT_SNOWBOARD_DESCRIPTION|One board, big tricks|一块板，大花样", "EQUIPMENT_SLED_DESCRIPTION|Sit down and hold on|坐稳抓牢",
		"VEHICLE_SNOWMOBILE|Snowmobile|雪地摩托", "VEHICLE_BUGGY|Buggy|越野车",
		"VEHICLE_SNOWMOBILE_DESCRIPTION|A motor for the snow|雪地上的发动机", "VEHICLE_BUGGY_DESCRIPTION|Big wheels for deep snow|大轮子，不怕深雪",
		"ITEM_BOOSTER_COINMAGNET|Coin magnet|金币磁铁", "ITEM_BOOSTER_SUPERBLUEBOOST|Super blue boost|超级蓝色加速", "BOOSTER_COUNT_MAX|Full|已满",
		"ITEM_BOOSTER_COINMAGNET_DESCRIPTION|Pulls in the coins nearby|吸取附近的金币", "ITEM_BOOSTER_SUPERBLUEBOOST_DESCRIPTION|A burst of blue flame|一股蓝色火焰的冲刺",
		"TOKEN_PACK_1|Handful of tokens|一把代币", "TOKEN_PACK_2|Bag of tokens|一袋代币", "COIN_PACK_1|Handful of coins|一把金币", "COIN_PACK_2|Bag of coins|一袋金币",
		"RELIVE|Second chance|复活", "REDEMPTION|Redemption|兑换", "FRESH_GIFT|Gift bag|礼包", "DAILY_GIFT|Daily gift bag|每日礼包", "NOBILITY_GIFT|Luxury gift bag|豪华礼包",
		"MAP_1|Jurassic Lark map|侏罗纪之旅地图", "MAP_2|Twister Canyon map|旋风峡谷地图", "MAP_GIFT_48|Jurassic Lark gift|侏罗纪之旅礼包", "MAP_GIFT_52|Twister Canyon gift|旋风峡谷礼包",
		"SUPPORT_BUG|A bug|游戏问题", "SUPPORT_PURCHASE|A purchase|购买问题", "SUPPORT_OTHER|Something else|其他问题", "SUPPORT_REPLY_TITLE|Re: {0}|回复：{0}",
		"CLAIM|Claim|领取", "NEWS_BUTTON_GIFT_CLAIMED|Claimed|已领取",
		"ONLINE_ERROR_UNKNOWN|Something went wrong|出现未知错误", "ONLINE_ERROR_ABORTED|The request was stopped|请求已中止", "ONLINE_ERROR_DNSERROR|The server could not be found|找不到服务器",
		"ONLINE_ERROR_COULDNOTCONNECT|Could not reach the server|无法连接服务器", "ONLINE_ERROR_SENDERROR|The request could not be sent|请求发送失败",
		"ONLINE_ERROR_RECEIVEERROR|The server's answer was lost|未收到服务器的回复", "ONLINE_ERROR_REQUESTCANCELED|The request timed out|请求超时",
		"ONLINE_ERROR_WEBCLIENTPENDING|Another request is under way|另一个请求正在进行", "ONLINE_ERROR_OTHERWEBEXCEPTION|A network error|网络错误",
		"ONLINE_ERROR_SERVERERROR|The server had a problem|服务器出错", "ONLINE_ERROR_SERVERBLOCKED|The server is busy: try again later|服务器繁忙，请稍后再试",
		"ONLINE_ERROR_MAINTENANCE|The server is down for maintenance|服务器维护中", "ONLINE_ERROR_UNEXPECTEDRESPONSE|The server's answer made no sense|服务器回复异常",
		"ONLINE_ERROR_GAMECODEEXCEPTION|The game hit an error|游戏出错", "ONLINE_ERROR_GAMEUPDATEREQUIREDFORLOGIN|Update the game to sign in|请更新游戏后登录",
		"ONLINE_ERROR_GAMEUPDATEREQUIREDFORSCORES|Update the game to send scores|请更新游戏后上传成绩", "ONLINE_ERROR_NOTLOGGEDIN|Not signed in|未登录",
		"ONLINE_ERROR_VALIDATIONFAILED|The server refused the data|服务器拒绝了数据", "ONLINE_ERROR_ALREADYEXISTS|That already exists|已存在", "ONLINE_ERROR_NOEFFECT|Nothing changed|没有变化",
		"ONLINE_ERROR_DATACONFLICT|The data conflicts with the server's|数据与服务器冲突", "ONLINE_ERROR_DATAUNAVAILABLE|Not available right now|暂时无法获取",
		"ONLINE_ERROR_PLAYERNOTFOUND|Player not found|找不到玩家", "ONLINE_ERROR_EVENTNOTFOUND|Event not found|找不到活动",
		"ONLINE_ERROR_LEADERBOARDNOTFOUND|Leaderboard not found|找不到排行榜", "ONLINE_ERROR_LEADERBOARDCLOSED|The leaderboard is closed|排行榜已关闭",
		"ONLINE_ERROR_ACCOUNTNOTFOUND|Account not found|找不到账号", "ONLINE_ERROR_ACCOUNTBLOCKED|The account is blocked|账号已被封禁",
		"ONLINE_ERROR_ACCOUNTLOGINAGAIN|Sign in to the account again|请重新登录账号", "ONLINE_ERROR_ACCOUNTUPDATESSO|Update the account's sign-in|请更新账号登录",
		"ONLINE_ERROR_ACCOUNTNOPERMISSION|The account gave no permission|账号未授权", "ONLINE_ERROR_ACCOUNTAUTHORISEAPP|Allow the game in the account|请在账号中授权游戏",
		"ONLINE_ERROR_RESOLVELINKCONFLICT|The account is linked to another player|该账号已关联其他玩家",
		"Beyond_Player|Beyond {0} of players|超越了{0}的玩家", "GAME_DEAD_NORMAL_SCORE|{0} points to beat your best|再得{0}分就破纪录", "YODO1_BUY_CONFIRM_DES|Buy {1} for {0}元?|花{0}元购买{1}？",
		"GAME_DEAD_BEST_SCORE|A new best score!|新纪录！", "SURE|OK|确定", "BUY|Buy|购买",
		"VALDEDOR_TIP_BACK_TITLE|Notice|提示", "YODO1_TIP_BACK_TITLE|Notice|提示", "VALDEDOR_TIP_BACK_HOME_DES|Leave this run for the hub?|离开本局回到主页？",
		"VALDEDOR_TIP_BACK_HOME_DES_PVP|Leave this versus game for the hub?|离开对战回到主页？", "VALDEDOR_TIP_BACK_RESTART_DES|Start this run again?|重新开始本局？",
		"COIN_NOT_ENOUGH|Not enough coins|金币不足", "COIN2_NOT_ENOUGH|Not enough tokens|代币不足", "TIP_BUY_SHOP|Get more in the shop?|去商店获取更多？", "TIP_BUY_TOKEN_DIRECT|Buy tokens now?|现在购买代币？",
		"TITLE_CANNOT_BUY|Can't buy|无法购买", "DES_CANNOT_BUY|This can't be bought yet|暂时无法购买", "TOKEN_BUY_FAILED|Purchase failed|购买失败",
		"DES_TOKEN_BUY_FAILED|The purchase did not go through|购买没有完成", "DES_TOKEN_BUY_SCESS|Purchase complete|购买成功",
		"GIFT_FAIL|Purchase failed|购买失败", "GIFT_FAIL_DES|The gift could not be bought|礼包购买失败",
		"CHALLENGE_DISTANCE|Ski {0} metres in one run|一次滑行{0}米", "CHALLENGE_BACKFLIP|Land {0} backflips|完成{0}个后空翻",
		"MP_GAME_CODE|Game code: |游戏代码：",
		"MISSION_MULTIPLAYER_POINTRUSH|Point Rush|积分冲刺", "MISSION_MULTIPLAYER_POINTRUSH_DESCRIPTION|Collect points on the way down: the first to the target wins|沿途收集积分，先达到目标者获胜",
		"MISSION_MULTIPLAYER_CHALLENGEATTACK|Challenge Attack|挑战突袭", "MISSION_MULTIPLAYER_CHALLENGEATTACK_DESCRIPTION|Beat the others to each challenge: the most points win|抢先完成每个挑战，得分最多者获胜",
		"MP_NOT_ENOUGH_PLAYERS|Waiting for more players|等待更多玩家", "MP_NOT_ALL_READY|Not everyone is ready|还有玩家没有准备好",
		"MP_MISSION_IS_LOCKED|Unlock {0} to play|解锁{0}后才能玩", "MP_UNLOCK_TO_PLAY|Unlock {0} to play|解锁{0}后才能玩", "MP_COULD_NOT_DETECT_WIFI_SSID|No Wi-Fi network found|未检测到Wi-Fi网络",
		"MP_ERROR_CANNOT_HOST|This device cannot host a game|此设备无法创建游戏", "MP_POKE_SELF|Stop poking yourself, {0}!|{0}，别戳自己了！", "MP_POKE_PLAYER|Hey {0}, let's go!|{0}，快开始吧！",
		"MP_DISCONNECTED_TITLE|Disconnected|连接已断开", "MP_DISCONNECTED_UNKNOWN|The game was lost|游戏已断开", "MP_DISCONNECTED_SERVERSHUTDOWN|The host ended the game|主机结束了游戏",
		"MP_DISCONNECTED_SERVERFULL|The game is full|游戏人数已满", "MP_DISCONNECTED_CONNECTIONFAILED|Could not join the game|无法加入游戏", "MP_DISCONNECTED_CONNECTIONLOST|The connection was lost|连接已丢失",
		"MP_FAILED_TO_HOST|Could not host|无法创建游戏", "MP_FAILED_TO_JOIN|Could not join|无法加入",
		"TOKEN_PACK_1_DESCRIPTION|{0} tokens|{0}个代币", "TOKEN_PACK_2_DESCRIPTION|{0} tokens|{0}个代币", "RELIVE_DESCRIPTION|{0} tokens|{0}个代币",
		"COIN_PACK_1_DESCRIPTION|{0} coins|{0}个金币", "COIN_PACK_2_DESCRIPTION|{0} coins|{0}个金币", "REDEMPTION_DESCRIPTION|{0} coins|{0}个金币",
		"FRESH_GIFT_DESCRIPTION|{0} tokens|{0}个代币", "DAILY_GIFT_DESCRIPTION|{0} tokens|{0}个代币", "NOBILITY_GIFT_DESCRIPTION|{0} tokens|{0}个代币",
		"News|News|新闻", "SHARE_TEXT_1|My best run down the mountain|我在雪山上的最佳一滑", "SHARE_TEXT_2|Can you beat this?|你能超过我吗？",
		"SHARE_TEXT_3|Fresh snow, big air|新雪，大跳跃",
		"MAP_1_DESCRIPTION|{0} tokens|{0}个代币", "MAP_2_DESCRIPTION|{0} tokens|{0}个代币", "MAP_GIFT_48_DESCRIPTION|{0} tokens|{0}个代币", "MAP_GIFT_52_DESCRIPTION|{0} tokens|{0}个代币",
	};
	// The photo share texts, picked at random
	static readonly string[] ShareTexts = { "SHARE_TEXT_1", "SHARE_TEXT_2", "SHARE_TEXT_3" };
	// Buttons the code reads as toggles ("Owner.field", the owner's full name)
	static readonly string[] Toggles = {
		"GUIScreen_HubSettings+GeneralSettingsTab.musicButton", "GUIScreen_HubSettings+GeneralSettingsTab.sfxButton", "GUIScreen_GamePause.musicButton", "GUIScreen_GamePause.sfxButton",
		"GUIScreen_HubMainMissions+Tab.button", "GUIPlayerName.avatarEditButton", "GUIPlayerName.nameEditButton", "GUIScreen_HubPhotos.deleteButton",
	};
	// Fields the code shows and hides through a container, so their placeholders sit under the container's: "Owner.field container"
	static readonly string[] Contained = { "InfoTab.m_BuyButton m_BuyContainer", "InfoTab.m_BuyCostLabel m_BuyContainer", "GUILeaderboard.errorLabel errorObject",
		"GUIScreen_GameOver.leaderboardRef leaderboardTransition", "GUIPiece_GameChallengeList.challengeList listTransition",
		"GUIPiece_GameChallengeList.progressChallenge progressTransition", "GUIPiece_GameChallengeList.progressSprite progressTransition",
		"GUIScreen_GameOver.nextButton nextButtonTransition", "GUIScreen_GameOver.homeButton homeButtonTransition", "GUIScreen_GameOver.restartButton restartButtonTransition",
		"GUIScreen_GameOver.tokenRestartButton tokenRestartButtonTransition", "GUIScreen_GameOver.submitButton submitButtonTransition", "GUIScreen_GameOver.rewardButton RewardTransition",
		"GUIScreen_GameOver.m_richPos nobilityGiftTransition", "GUIScreen_GameOver.m_mapPos m_MapGiftTransition",
		"GUIShopItemPedestal.costLabel buyContainer", "GUIShopItemPedestal.buyButton buyContainer", "GUIShopItemPedestal.selectButton selectContainer",
		"GUIShopItemPedestal.lockedButton lockedContainer", "GUIShopItemPedestal.lockedRankContainer lockedContainer", "GUIShopItemPedestal.lockedRankLabel lockedRankContainer",
		"GUIShopItemPedestal.buyProductButton buyProductContainer", "GUIShopItemPedestal.buyProductCostContainer buyProductContainer",
		"GUIShopItemPedestal.buyProductCostLabel buyProductCostContainer", "GUIShopItemPedestal.buyProductCurrencyLabel buyProductCostContainer",
		"GUIShopItemPedestal.tokenBuyButton tokenBuyContainer", "GUIShopItemPedestal.tokenBuyCostLabel tokenBuyContainer",
		"GUIScreen_HubMainMissions.goButton goButtonTransition", "GUIElement_HubMainMissionOverlay.nameLabel transition", "GUIElement_HubMainMissionOverlay.button transition",
		"GUILeaderboard.friendsSignInButton notLinkedObject", "GUIElement_GameNetPlayerPoints.challengePlacementLabel challengePlacementTransition",
		"GUIElement_GameNetPlayerPoints.challengePointsLabel challengePlacementTransition",
		"GUIScreen_Rank.homeButton homeButtonTransition", "GUIScreen_Rank.restartButton restartButtonTransition", "GUIScreen_Rank.continueButton continueButtonTransition",
		"GUIScreen_Rank.noObjectivesChallengesButton noObjectivesObject", "GUIScreen_Rank.rewardCoinsObject rewardDetailsTransition", "GUIScreen_Rank.rewardCoinCountLabel rewardCoinsObject",
		"GUIScreen_Rank.rewardTokensObject rewardDetailsTransition", "GUIScreen_Rank.rewardTokenCountLabel rewardTokensObject", "GUIScreen_Rank.rewardBoosterObject rewardDetailsTransition",
		"GUIScreen_Rank.rewardBoosterNameLabel rewardBoosterObject", "GUIScreen_Rank.rewardBoosterCountLabel rewardBoosterObject", "GUIScreen_Rank.rewardMountObject rewardDetailsTransition",
		"GUIScreen_Rank.rewardMountTitleLabel rewardMountObject", "GUIScreen_Rank.rewardMaxComboObject rewardDetailsTransition", "GUIScreen_Rank.rewardMaxComboLabel rewardMaxComboObject",
		"GUIScreen_Rank.rewardKeyObject rewardDetailsTransition", "GUIScreen_Rank.rewardKeyTitleLabel rewardKeyObject",
		"GUIScreen_Tutorials.nextButton nextButtonTransition", "GUIScreen_Tutorials.prevButton prevButtonTransition", "GUIScreen_Tutorials.continueButton continueButtonTransition",
		"GUIScreen_Tutorials.snowboardButton chooseEquipmentTransition", "GUIScreen_Tutorials.skisButton chooseEquipmentTransition",
		"GUIScreen_Tutorials.maleButton chooseCostumeTransition", "GUIScreen_Tutorials.femaleButton chooseCostumeTransition",
		"GeneralSettingsTab.redemptionButton redemptionTransition", "OnlineSettingsTab.serverErrorReasonLabel serverErrorTransition", "OnlineSettingsTab.hideServerErrorButton serverErrorTransition",
		"OnlineSettingsTab.customPlayerNameButton playerNameTransition", "OnlineSettingsTab.customPlayerNameInput playerNameTransition",
		"GUIScreen_HubSupport.sendButton composeTransition", "GUIScreen_HubSupport.failedReasonLabel failedTransition", "GUIPlayerName.avatarGrid avatarEditTransition",
		"GUIScreen_HubNews.newsItemList newsTransition", "GUIScreen_HubNews.errorReasonLabel errorTransition",
		"GUIScreen_HubVersus.serverInfoNameLabel serverInfoTransition", "GUIScreen_HubVersus.serverInfoGameCodeLabel serverInfoTransition",
		"GUIScreen_HubVersus.errorTitleLabel errorTransition", "GUIScreen_HubVersus.errorMessageLabel errorTransition", "GUIScreen_HubVersus.missionNameLabel missionTransition",
		"GUIScreen_HubVersus.missionIndexLabel missionTransition", "GUIScreen_HubVersus.missionDescriptionLabel missionTransition",
		"GUIScreen_HubVersus.missionLockedLabel missionLockedTransition", "GUIScreen_HubVersus.goButtonMessageLabel goButtonMessageTransition",
		"GUIScreen_HubVersus.countdownLabel countdownTransition", "GUIPiece_GameChallengeAttack.descriptionLabel challengeTransition",
		"GUIPiece_GameChallengeAttack.pointsLabel pointsTransition", "GUIPiece_GameScore.pointsLabel pointsTransition", "GUIPiece_GameScore.comboLabel comboTransition",
		"GUIPiece_GameScore.comboMaxLabel comboTransition", "GUIPiece_GameScore.distanceLabel distanceTransition", "GUIPiece_GameScore.timeLabel timeTransition",
		"GUIScreen_GamePause.distanceLabel distanceTransition", "GUIScreen_GamePause.distanceUnitsLabel distanceTransition",
		"GUIPiece_GameNotification.targetScoreNameLabel targetScoreTransition", "GUIPiece_GameNotification.targetScoreLabel targetScoreTransition",
		"GUIPiece_GameEvent.descriptionLabel descriptionTransition", "GUIScreen_GameOver.photosButton photosButtonTransition", "ProfileTab.comboMaxLabel comboTransition",
		"InfoTab.startingMountLeftButton startingMountContainer", "InfoTab.startingMountRightButton startingMountContainer",
		"GUIScreen_HubPhotos.deleteConfirmButton deletePopup", "GUIScreen_HubVersus.missionLeftButton missionLeftButtonTransition",
		"GUIScreen_HubVersus.missionRightButton missionRightButtonTransition", "GUIPiece_Reward.tokenCount tokens", "GUIPiece_Reward.coinsCount coins" };
	// Tab classes and the field of their button on the tab bar ("Owner+Tab button"): the rest of a tab sits under its
	// transition, which its screen's SelectTab shows
	static readonly string[] Tabs = { "GUIScreen_HubMainMissions+Tab button", "GUIScreen_HubProfile+Tab tabButton", "GUIScreen_HubSettings+Tab tabButton" };
	// Transitions the code shows itself, not with their screen ("Owner.field")
	static readonly string[] ShownByCode = { "GUIScreen_GameOver.leaderboardTransition", "GUIScreen_GameOver.nextButtonTransition", "GUIScreen_GameOver.homeButtonTransition",
		"GUIScreen_GameOver.restartButtonTransition", "GUIScreen_GameOver.tokenRestartButtonTransition", "GUIScreen_GameOver.submitButtonTransition",
		"GUIScreen_GameOver.nobilityGiftTransition", "GUIScreen_GameOver.m_MapGiftTransition", "GUIScreen_HubMainMissions.goButtonTransition",
		"GUIElement_GameNetPlayerPoints.challengePlacementTransition", "GUIScreen_Rank.homeButtonTransition", "GUIScreen_Rank.restartButtonTransition",
		"GUIScreen_Rank.continueButtonTransition", "GUIScreen_Rank.rewardDetailsTransition", "GUIScreen_Tutorials.nextButtonTransition", "GUIScreen_Tutorials.prevButtonTransition",
		"GUIScreen_Tutorials.continueButtonTransition", "GUIScreen_Tutorials.chooseEquipmentTransition",
		"GUIScreen_Tutorials.chooseCostumeTransition", "GeneralSettingsTab.redemptionTransition", "OnlineSettingsTab.serverErrorTransition", "OnlineSettingsTab.playerNameTransition",
		"GUIScreen_HubSupport.failedTransition", "GUIPlayerName.avatarEditTransition", "GUIScreen_HubNews.newsTransition",
		"GUIScreen_HubNews.errorTransition", "GUIScreen_HubVersus.serverInfoTransition", "GUIScreen_HubVersus.errorTransition", "GUIScreen_HubVersus.missionTransition",
		"GUIScreen_HubVersus.missionLockedTransition", "GUIScreen_HubVersus.goButtonMessageTransition", "GUIScreen_HubVersus.countdownTransition",
		"GUIPiece_GameChallengeAttack.challengeTransition", "GUIPiece_GameChallengeAttack.pointsTransition",
		"GUIPiece_GameScore.pointsTransition", "GUIPiece_GameScore.comboTransition", "GUIPiece_GameScore.distanceTransition", "GUIPiece_GameScore.timeTransition",
		"GUIScreen_GamePause.distanceTransition", "GUIPiece_GameNotification.targetScoreTransition", "GUIScreen_GameOver.photosButtonTransition",
		"GUIScreen_GameOver.RewardTransition", "ProfileTab.comboTransition", "GUIScreen_HubPhotos.deletePopup", "GUIScreen_HubVersus.missionLeftButtonTransition",
		"GUIScreen_HubVersus.missionRightButtonTransition", "GUIPiece_Reward.spriteIcon", "GUIPiece_Reward.tokens", "GUIPiece_Reward.coins" };
	// Covers between levels; the first is the default
	static readonly string[] Transitions = { "gui_transition_fade", "gui_transition_avalanche" };

	// Components a manager's object carries besides the manager
	static readonly Dictionary<Type, Type[]> Extras = new Dictionary<Type, Type[]> {
		{ typeof(MainCamera), new[] { typeof(Camera), typeof(AudioListener) } }, { typeof(UI_Title), new[] { typeof(GUITransition) } },
		{ typeof(Player), new[] { typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(FlamePowerup) } },
		{ typeof(GUIElement_RankUpObjective), new[] { typeof(UIWidget) } },
		{ typeof(GUIElement_HubNetLobbyPlayer), new[] { typeof(GUISpeechBubble) } },
		{ typeof(GUIPiece_GameCoinCount), new[] { typeof(UIPanel) } },
	};

	// Prefabs the code loads from Resources: "path askedType [component]"; they are filled as the scene's objects are
	static readonly string[] ResourcePrefabs = { "Yodo1Extend/MapGiftButton GiftShopButton", "StartingMounts/none StartingMount", "StartingMounts/sled StartingMount", "FX/FX_Burst_Ring GameObject ParticleSystem" };

	// Scene references to content: "Owner.field name"
	static readonly string[] Refs = {
		"GUIScreen_Tutorials.maleCostume costume_male", "GUIScreen_Tutorials.maleAvatar avatar_male", "GUIScreen_Tutorials.femaleCostume costume_female",
		"GUIScreen_Tutorials.femaleAvatar avatar_female", "GUIScreen_Tutorials.defaultSkis equipment_skis", "GUIScreen_Tutorials.defaultSnowboard equipment_snowboard",
		"GUIPiece_HubTokenCount.defaultTokenPack token_pack_1", "GUIPiece_HubCoinCount.defaultCoinPackAndroid coin_pack_1", "GUIPiece_HubCoinCount.defaultTokenPackAndroid token_pack_1",
		"GUIScreen_HubVersus.defaultTokenPack token_pack_1",
	};

	// The element a list field lays out, or the component a PrefabReference's prefab carries (by field name,
	// or "Owner.field" where one name serves two);
	// for other fields ("Owner.field" only) the component its placeholder carries
	static readonly Dictionary<string, Type> Parts = new Dictionary<string, Type> {
		{ "GiftBag_Button.buttonSrc", typeof(Title_Button) }, { "UI_Title.TitleButton", typeof(Title_Button) },
		{ "GUIPiece_Yodo1TutorialTrick.skier", typeof(Animator) }, { "GUIPiece_Yodo1TutorialWind.skier", typeof(Animator) },
		{ "GUIElement_HubFriendsPlayer.accountList", typeof(GUIElement_HubFriendsPlayerAccount) }, { "GUILinkConflictPlayer.accountList", typeof(GUIElement_AccountLinkConflictAccount) },
		{ "categoryList", typeof(GUIElement_ShopItemSetCategory) }, { "itemList", typeof(GUIElement_ShopItem) }, { "entryList", typeof(GUIElement_CommonLeaderboardEntry) },
		{ "challengeList", typeof(GUIElement_HubChallenge) }, { "countToggleList", typeof(GUIElement_CommonToggleSprite) }, { "playerPointsList", typeof(GUIElement_GameNetPlayerPoints) },
		{ "boosterList", typeof(GUIElement_GameBooster) }, { "recentNamesList", typeof(GUIElement_RecentPlayer) }, { "playerPlacementList", typeof(GUIElement_GameNetPodiumPlacement) },
		{ "introMapOverlayList", typeof(GUIElement_HubMainMissionOverlay) }, { "newsItemList", typeof(GUIElement_HubNewsItem) }, { "photoList", typeof(GUIElement_HubPhotoThumbnail) },
		{ "friendList", typeof(GUIElement_HubFriendsPlayer) }, { "starsList", typeof(GUIElement_CommonStar) }, { "challengesList", typeof(GUIElement_HubChallenge) },
		{ "ChallengesTab.itemList", typeof(GUIElement_HubItemProgress) },
		{ "Player.damagePlayer", typeof(Player_Tumble) }, { "Location.deadPlayerPrefab", typeof(Player_Dead) }, { "tabList", typeof(GUIElement_ShopTab) }, { "itemSetList", typeof(GUIElement_ShopItemSet) },
		{ "currentStarsList", typeof(GUIElement_CommonStar) }, { "objectiveList", typeof(GUIElement_RankUpObjective) },
		{ "starRef", typeof(GUIElement_CommonStar) }, { "leaderboardRef", typeof(GUILeaderboard) }, { "GUIElement_HubPhotoThumbnail.newObject", typeof(GUINewSticker) },
		{ "playerList", typeof(GUIElement_HubNetLobbyPlayer) }, { "netAddressList", typeof(GUIElement_NetAddress) },
	};

	// Arrays the code indexes: "Owner.field" -> the fewest elements it needs
	static readonly Dictionary<string, int> ArraySizes = new Dictionary<string, int> {
		{ "GUIButton.contentLabels", 1 },
		{ "GUIShopItemPedestal.iceHitSounds", 1 },
		{ "FlamePowerup.levels", 2 },
		{ "GUIElement_HubNewsItem.linkButtonLabels", 1 },
		{ "GUIScreen_HubMainMissions.tabTransitions", 1 },
		{ "GUIScreen_HubMainMissions.introTransitions", 1 },
		{ "GUIScreen_HubVersus.helpTransitions", 1 },
	};

	// Components a field's placeholder carries besides its own ("Owner.field")
	static readonly Dictionary<string, Type> PlaceholderExtras = new Dictionary<string, Type> {
		{ "GUIElement_HubNewsItem.linkButton", typeof(UISprite) },
	};

	// Fields named so (the last two only on GameObjects), and these ("Owner.field"), hold prefabs: they get
	// inactive templates, which Instantiate copies awake
	static readonly string[] PrefabWords = { "prefab", "template", "effect", "src" };
	/// <summary>
	/// Matched against "DeclaringType.field" in NewValue: these fields get shared templates even
	/// though their names carry no prefab word.
	/// </summary>
	static readonly string[] PrefabFields = { "GUIWorldHub.normalModel", "GUIWorldHub.oppoModel", "Item.model", "UI_Title.TitleButton" };
	/// <summary>
	/// How far Fill descends into placeholders and nested classes; a new template starts again from
	/// depth 0, so each is filled as deeply as a top-level object.
	/// </summary>
	const int MaxDepth = 4;

	/// <summary>
	/// Made only when Build finds no ONLINE_SERVER_URL; Shutdown stops it and clears the setting.
	/// </summary>
	static GameServer s_server;
	// The game's static fields as the first start found them, and whether each held an empty collection
	static Dictionary<FieldInfo, KeyValuePair<object, bool>> s_statics;
	/// <summary>
	/// Parent of templates, boosters, missions, challenges and other content: being inactive,
	/// nothing under it wakes, while copies that Instantiate makes of its active-self children come
	/// out awake.
	/// </summary>
	static GameObject s_prefabs;
	/// <summary>
	/// Every component Make added, in the order made: managers, then screens and pieces, then
	/// content, then placeholders; Get&lt;T&gt; and the name lookups return the first match.
	/// </summary>
	static List<Component> s_made = new List<Component>();
	/// <summary>
	/// One template per kind, keyed as NewValue builds the kind: a component type's name, or
	/// "GameObject " plus the field name for bare GameObjects.
	/// </summary>
	static Dictionary<string, GameObject> s_templates = new Dictionary<string, GameObject>();

	/// <summary>
	/// Order matters: statics are reset before anything is made, content exists before Fill so its
	/// fields are not replaced by placeholders, the wiring after Fill needs the placeholders Fill
	/// made, and nothing wakes until the last loop activates the roots.
	/// </summary>
	public static void Build()
	{
		// The server stand-in, unless a setting points OnlineClient elsewhere
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("ONLINE_SERVER_URL")))
		{
			// its records kept in the data folder across starts
			s_server = new GameServer() { RecordsPath = Path.Combine(Application.persistentDataPath, "GameServer.json") };
			// Three news items, the first posted a day before the others.
			s_server.News.Add(new GameServer.NewsItem { Id = "1", Posted = DateTime.UtcNow.AddDays(-1), Title = "Welcome", Message = "The slopes are open." });
			s_server.News.Add(new GameServer.NewsItem { Id = "2", Posted = DateTime.UtcNow, Title = "New costume", Message = "A yeti costume is in the shop." });
			s_server.News.Add(new GameServer.NewsItem { Id = "3", Posted = DateTime.UtcNow, Title = "Versus", Message = "Tokens to play versus.", LinkName = "CLAIM", LinkUrl = "gift://welcome_tokens/tokens/5" });
			// an open event, played as the event mission of its name
			s_server.Events.Add(new GameServer.Event { Id = "Mission_Event_YetiRun", Opens = DateTime.UtcNow.AddDays(-1), Closes = DateTime.UtcNow.AddDays(6) });
			// Started before the next line reads its Url.
			s_server.Start(0);
			// Publishing the Url also makes a later Build in this process skip making a second
			// server until Shutdown clears it.
			Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", s_server.Url);
		}
		// Emptied so Get<T>, the name lookups and template reuse see only this start's objects.
		s_made.Clear();
		s_templates.Clear();
		// Runs before any component is made: the first call records the statics before any game
		// code of this start has touched them.
		FreshStatics();
		s_prefabs = Inactive("Prefabs", null);
		// the world's root, which the hub scenery joins by name
		new GameObject("Root");
		// The top-level objects, activated in this order at the end, so managers wake in Managers
		// order and then each screen and piece in name order.
		List<GameObject> roots = new List<GameObject>();
		foreach (Type type in Managers)
			roots.Add(AddExtras(Make(type, type.Name, null)));
		// Every concrete subclass of GUIScreen or GUIPiece in the game's assembly, sorted by name
		// so the waking order is the same on each start; each is named after its type, which the
		// tables' name lookups rely on.
		Type[] guiTypes = typeof(GUIScreen).Assembly.GetTypes().Where(t => !t.IsAbstract && (t.IsSubclassOf(typeof(GUIScreen)) || t.IsSubclassOf(typeof(GUIPiece)))).OrderBy(t => t.Name).ToArray();
		foreach (Type type in guiTypes)
			roots.Add(AddExtras(Make(type, type.Name, null)));
		// Content first: Fill sets only null or empty fields, so what Content sets stays, and Refs
		// can point at the items it made.
		Content();
		// A snapshot, because filling adds placeholder components to s_made; those are filled
		// inside NewValue as they are made.
		foreach (Component c in s_made.ToArray())
			Fill(c, c.gameObject, 1);
		// backflips on any ground count
		foreach (Challenge_Backflip backflip in s_made.OfType<Challenge_Backflip>())
			backflip.backflipRequirements.physicsMaterial = null;
		// the settings' language buttons sit in their tab
		foreach (GUIScreen_HubSettings.LanguageButtonData language in Get<GUIScreen_HubSettings>().languageSettingsTab.languageButtons)
			language.languageButton.transform.SetParent(Get<GUIScreen_HubSettings>().languageSettingsTab.transition.transform, false);
		// the versus Go button tells why it is disabled; the map's Go on a locked map offers its buy
		Get<GUIScreen_HubVersus>().goButton.allowDisabledClicks = true;
		// Lets disabled clicks through to the button's handlers.
		Get<GUIScreen_HubMainMissions>().goButton.allowDisabledClicks = true;
		// the map's tab bar and tabs sit under its tab transition, which the code shows with a mission
		GUITransition tabBar = Get<GUIScreen_HubMainMissions>().tabTransitions[0];
		tabBar.autoShow = false;
		// Each tab's button sits under the holder Fill made for the tab's field, so moving the
		// button's parent moves the whole tab, its transition with it, under the tab bar.
		foreach (GUIScreen_HubMainMissions.Tab tab in new GUIScreen_HubMainMissions.Tab[] { Get<GUIScreen_HubMainMissions>().infoTab, Get<GUIScreen_HubMainMissions>().leaderboardsTab })
			tab.button.transform.parent.SetParent(tabBar.transform, false);
		// the map intro's continue button and the versus help sit under their transitions, which the code shows
		GUITransition intro = Get<GUIScreen_HubMainMissions>().introTransitions[0];
		intro.autoShow = false;
		Get<GUIScreen_HubMainMissions>().continueButton.transform.SetParent(intro.transform, false);
		GUIScreen_HubVersus versus = Get<GUIScreen_HubVersus>();
		versus.helpTransitions[0].autoShow = false;
		// These four move under the first help transition, which, like the intro, waits for the
		// code to show it.
		foreach (Component help in new Component[] { versus.helpLabel, versus.helpShowWebsiteButton, versus.wifiSsidLabel, versus.netAddressList })
			help.transform.SetParent(versus.helpTransitions[0].transform, false);
		// NGUI's camera sits on the UI camera
		Get<GUIScreenManager>().uiCamera.gameObject.AddComponent<UICamera>();
		// the support body's and the name inputs' changes, wired as the scene does
		EventDelegate.Add(Get<GUIScreen_HubSupport>().bodyInput.onChange, Get<GUIScreen_HubSupport>().OnBodyChanged);
		EventDelegate.Add(Get<GUIScreen_HubSettings>().onlineSettingsTab.customPlayerNameInput.onChange, Get<GUIScreen_HubSettings>().OnCustomPlayerNameInputChanged);
		// Both screens carry a GUIPlayerName, each wired to its own handler.
		foreach (GUIPlayerName name in new[] { Get<GUIScreen_GameOver>().playerName, Get<GUIScreen_HubVersus>().playerName })
			EventDelegate.Add(name.nameInput.onChange, name.OnNameInputModified);
		// the nodes the map is looked up by
		GameObject map = Get<GUIScreen_HubMainMissions>().mapModel.model.mesh.gameObject;
		// Each main mission adds two node names from its mapCameraNode, e.g.
		// "camera_penguin_peaks" and "location_penguin_peaks"; each name is split so a second word
		// names a component.
		foreach (string[] node in MapNodes.Concat(Get<MissionManager>().mainMissions.SelectMany(m => new[] { "camera_" + m.mapCameraNode, "location_" + m.mapCameraNode })).Select(n => n.Split(' ')))
		{
			// Made inactive so the component is added before the node wakes.
			GameObject go = Inactive(node[0], map.transform);
			if (node.Length > 1)
				go.AddComponent(TypeNamed(node[1]));
			go.SetActive(true);
		}
		// the dead screen's relives use it
		Get<GUIScreen_GameDead>().tokenBooster.boosterItem = Get<GUIScreen_GameDead>().adBooster.boosterItem = Get<MissionManager>().mainMissions[0].secondChanceBoosters[0];
		// with the players and locations the content names
		foreach (string[] p in ResourcePrefabs.Concat(s_made.OfType<Item_Equipment>().Select(e => "Players/" + e.playerReferenceName + " PlayerReference"))
			.Concat(s_made.OfType<Mission>().Select(m => "Locations/" + m.locationName + " Location")).Distinct().Select(r => r.Split(' ')))
		{
			// The second column is the type asked of Resources.Load; a component comes back for a
			// component type, so its object is taken.
			Object o = Resources.Load(p[0], TypeNamed(p[1]));
			// A path that loads nothing leaves null here, and reading its gameObject then throws,
			// ending the build.
			GameObject go = o as GameObject ?? ((Component)o).gameObject;
			// The optional third column adds a component, e.g. a ParticleSystem on the burst ring.
			if (p.Length > 2)
				go.AddComponent(TypeNamed(p[2]));
			// Each location gets the long edge of Ground as a child on the "Ground" layer, made
			// inactive and activated once set up.
			if (o is Location)
			{
				GameObject ground = Inactive("Ground", go.transform);
				ground.layer = LayerMask.NameToLayer("Ground");
				ground.AddComponent<EdgeCollider2D>().points = Ground;
				ground.SetActive(true);
			}
			// Each MonoBehaviour on the loaded prefab is filled at depth 1, with its placeholders
			// under the prefab's own object.
			foreach (Component c in go.GetComponents(typeof(MonoBehaviour)))
				Fill(c, go, 1);
		}
		// One bit for the layer's index, e.g. layer 8 gives 1 << 8 = 256.
		Get<PhysicsManager>().groundLayerMask = 1 << LayerMask.NameToLayer("Ground");
		// Only players under the prefab root, inactive ones included: the templates made for
		// player fields, not the loaded Resources prefabs.
		foreach (Player player in s_prefabs.GetComponentsInChildren<Player>(true))
		{
			// Each template is read through an Actor on the same object and gets the ground mask
			// and the start speed.
			player.GetComponent<Actor>().basePhysics.groundRaycastLayerMask = Get<PhysicsManager>().groundLayerMask;
			player.GetComponent<Actor>().basePhysics.initialVelocity = StartVelocity;
			// Each row becomes a trick, e.g. "Left trick_grab" gives direction Left with animation
			// "trick_grab"; the first word must name a TrickDirection member.
			player.tricks = Tricks.Select(t => t.Split(' ')).Select(t => new Player.Trick { direction = (Player.TrickDirection)Enum.Parse(typeof(Player.TrickDirection), t[0]), animationName = t[1] }).ToArray();
			// a crashed rider slides to a stop; a crashed or caught one takes no more damage
			if (player is Player_Tumble)
				player.GetComponent<Rigidbody2D>().drag = TumbleDrag;
			// With damagePlayer null these two have no player to switch to when damaged.
			if (player is Player_Tumble || player is Player_Dead)
				player.damagePlayer = null;
		}
		// Activation runs each root's Awake in the order the roots list holds.
		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	// A start after another in this process begins as a fresh process would: the game's static fields
	// go back to what the first start found, and the collections that were empty then are emptied
	static void FreshStatics()
	{
		// The first call only records; later calls restore.
		if (s_statics == null)
		{
			// Every static field other than constants, of each non-open-generic type in the game's
			// assembly, once per declaring type; reading a value runs its type's static
			// initializer if it has not run yet, and the flag records whether the value was a
			// collection other than a string with no elements.
			s_statics = typeof(Item).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters)
				.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)).Where(f => !f.IsLiteral)
				.ToDictionary(f => f, f => { object v = f.GetValue(null); return new KeyValuePair<object, bool>(v, v is IEnumerable && !(v is string) && !((IEnumerable)v).GetEnumerator().MoveNext()); });
			return;
		}
		foreach (KeyValuePair<FieldInfo, KeyValuePair<object, bool>> s in s_statics)
		{
			// Readonly fields are left as they are; for them only the Clear below can reset
			// anything.
			if (!s.Key.IsInitOnly)
				s.Key.SetValue(null, s.Value.Key);
			// Collections empty at first have their recorded object emptied, the same object the
			// field holds again; a collection type without a public parameterless Clear is skipped
			// by the null-conditional call.
			if (s.Value.Value)
				s.Value.Key.GetType().GetMethod("Clear", Type.EmptyTypes)?.Invoke(s.Value.Key, null);
		}
	}

	/// <summary>
	/// Does nothing unless Build made the server; clearing the setting lets the next Build make a
	/// new one.
	/// </summary>
	public static void Shutdown()
	{
		if (s_server != null)
		{
			s_server.Stop();
			Environment.SetEnvironmentVariable("ONLINE_SERVER_URL", null);
			s_server = null;
		}
	}

	// A type of the game or the engine by name
	static Type TypeNamed(string name)
	{
		// Looks in the game's assembly, then the engine's by full name, then the engine's with
		// "UnityEngine." before the name; null when none matches.
		return typeof(Item).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
	}

	/// <summary>
	/// The first made component of T or a subclass; First throws when none exists, so the type has
	/// to be among those made.
	/// </summary>
	static T Get<T>() where T : Component { return (T)s_made.First(c => c is T); }

	// An object that stays asleep until activated
	static GameObject Inactive(string name, Transform parent)
	{
		// Deactivated before parenting, so it never wakes under an active parent before it is
		// ready.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		if (parent)
			go.transform.SetParent(parent, false);
		return go;
	}

	static Component Make(Type type, string name, Transform parent)
	{
		// The component is added while the object is asleep, so its Awake waits for activation;
		// s_made records it for the lookups.
		Component c = Inactive(name, parent).AddComponent(type);
		s_made.Add(c);
		return c;
	}

	static GameObject AddExtras(Component c)
	{
		// Keys match by instance, so subclasses get a base's extras too, e.g. each Player subclass
		// gets a Rigidbody2D, a BoxCollider2D and a FlamePowerup.
		foreach (Type extra in Extras.Where(e => e.Key.IsInstanceOfType(c)).SelectMany(e => e.Value))
			c.gameObject.AddComponent(extra);
		return c.gameObject;
	}

	// An empty child of owner, active in it
	static GameObject Holder(string name, GameObject owner)
	{
		// Active itself, so it wakes with its owner.
		GameObject go = Inactive(name, owner.transform);
		go.SetActive(true);
		return go;
	}

	// A child of parent that carries one component, active in its parent
	static Component Child(Type type, string name, Transform parent)
	{
		// Activated at once, so it wakes as soon as its parent is active in the hierarchy.
		Component c = Make(type, name, parent);
		c.gameObject.SetActive(true);
		return c;
	}

	// The content the jobs need, in data form
	static void Content()
	{
		// Item sets and their non-booster items sit under the ItemManager's object.
		Transform items = Get<ItemManager>().transform;
		// Requirements wait until every item is made: the avatar rows name costumes that come
		// after them.
		List<KeyValuePair<Item, string>> requirements = new List<KeyValuePair<Item, string>>();
		foreach (string row in Items)
		{
			string[] p = row.Split(' ');
			// The first row of a set makes it, so that row's item is the set's first.
			ItemSet set = Get<ItemManager>().itemSets.Find(s => s.name == p[0]);
			if (!set)
			{
				set = (ItemSet)Child(typeof(ItemSet), p[0], items);
				// The set's display name is its upper-cased name, e.g. "costume" gives the term
				// COSTUME.
				set.displayName = p[0].ToUpperInvariant();
				// Boosters and products cannot be equipped.
				set.canEquipItems = p[0] != "booster" && p[0] != "product";
				Get<ItemManager>().itemSets.Add(set);
			}
			// boosters are prefabs: a use spawns a copy
			Type type = TypeNamed(p[1]);
			// Boosters go under the prefab root; all other items under their set.
			Item item = (Item)Child(type, p[2], type.IsSubclassOf(typeof(Item_Booster)) ? s_prefabs.transform : set.transform);
			// Columns four to six are the icon, the coin cost and the token cost.
			SetItem(item, p[3], int.Parse(p[4]), int.Parse(p[5]));
			// Optional parts start at the seventh column; a part that is none of id:, give:,
			// hidden or field=number is read as a requirement, its first four characters dropped.
			foreach (string extra in p.Skip(6))
			{
				if (extra.StartsWith("id:"))
					((Item_Product)item).productId = extra.Substring(3);
				else if (extra.StartsWith("give:"))
					item.GetType().GetField("rewardItems").SetValue(item, extra.Substring(5).Split(','));
				else if (extra == "hidden")
					item.hidden = true;
				else if (extra.Contains('='))
					item.GetType().GetField(extra.Split('=')[0]).SetValue(item, int.Parse(extra.Split('=')[1]));
				else
					requirements.Add(new KeyValuePair<Item, string>(item, extra.Substring(4)));
			}
			if (item is Item_Equipment)
				((Item_Equipment)item).playerReferenceName = "player_" + p[2].Split('_')[1];
			set.items.Add(item);
		}

		foreach (KeyValuePair<Item, string> r in requirements)
			r.Key.requirements.item = (Item)s_made.First(c => c.name == r.Value);

		MissionManager missions = Get<MissionManager>();
		// New lists, so a start never keeps missions from a previous one.
		missions.mainMissions = new List<Mission>();
		missions.eventMissions = new List<Mission>();
		missions.multiplayerMissions = new List<Mission_Multiplayer>();
		foreach (string row in Missions)
		{
			string[] p = row.Split(' ');
			// Missions are made under the prefab root, so they stay asleep.
			Mission mission = (Mission)Child(TypeNamed(p[1]), p[2], s_prefabs.transform);
			// The icon is built from the lower-cased name, e.g.
			// "gui_mission_mission_main_penguinpeaks".
			SetItem(mission, "gui_mission_" + p[2].ToLowerInvariant(), int.Parse(p[4]), int.Parse(p[5]));
			mission.locationName = p[3];
			// The location name minus "location_", e.g. location_penguin_peaks gives
			// penguin_peaks, the suffix the map's node names use.
			mission.mapCameraNode = p[3].Substring("location_".Length);
			if (p[0] == "main")
			{
				missions.mainMissions.Add(mission);
				// One medal per Medals row, a child of the mission, e.g. silver needs 2500 points
				// and gives 1 star.
				mission.medals = Medals.Select(m => m.Split(' ')).Select(m => {
					MissionMedal medal = (MissionMedal)Child(typeof(MissionMedal), m[0], mission.transform);
					medal.mission = mission;
					medal.score = int.Parse(m[1]);
					medal.rewardStars = int.Parse(m[2]);
					medal.iconName = "gui_medal_" + m[0];
					medal.description = "MEDAL_" + m[0].ToUpperInvariant();
					return medal;
				}).ToList();
				// Every main mission's first starting mount is "none" in the equipment set;
				// StartingMounts rows add more after it.
				MissionStartingMount mount = (MissionStartingMount)Child(typeof(MissionStartingMount), "mount_none", mission.transform);
				mount.mission = mission;
				mount.itemSetName = "equipment";
				mount.startingMountName = "none";
				mission.startingMounts = new List<MissionStartingMount> { mount };
				// The mission's row in StartingBoosters names its boosters; a mission with no row
				// gets an empty list.
				mission.startingBoosters = StartingBoosters.Select(b => b.Split(' ')).Where(b => b[0] == mission.name).SelectMany(b => b.Skip(1))
					.Select(b => (Item_Booster)s_made.First(c => c.name == b)).ToList();
				// One coin chain per main mission, the coins placed from Coins: each step is 3
				// along and 0.9 down, 3 times the ground's slope of -0.3, the chain starting 0.7
				// above its ground point.
				CollectableChain chain = (CollectableChain)Child(typeof(CollectableChain), mission.name + "_coins", s_prefabs.transform);
				foreach (Vector2 at in Coins)
					Child(typeof(Collectable_Coin), "coin", chain.transform).transform.localPosition = at;
				mission.collectableChains = new List<CollectableChain> { chain };
				foreach (string[] c in Challenges.Select(c => c.Split(' ')))
				{
					Challenge challenge = (Challenge)Child(TypeNamed(c[0]), mission.name + "_" + c[0], s_prefabs.transform);
					challenge.description = c[1];
					challenge.iconName = "gui_challenge_" + c[0].ToLowerInvariant();
					mission.challenges.Add(challenge);
				}
			}
			else if (p[0] == "credits")
				missions.creditsMission = mission;
			else if (p[0] == "event")
				missions.eventMissions.Add(mission);
			else
			{
				// Any list name other than main, credits or event is read as versus, so its type
				// has to be a Mission_Multiplayer.
				Mission_Multiplayer versus = (Mission_Multiplayer)mission;
				missions.multiplayerMissions.Add(versus);
				// Only the rows naming this mission: Challenge Attack gets both, Point Rush none.
				foreach (string[] c in VersusChallenges.Select(c => c.Split(' ')).Where(c => c[0] == mission.name))
				{
					Challenge challenge = (Challenge)Child(TypeNamed(c[1]), mission.name + "_" + c[1], s_prefabs.transform);
					challenge.description = c[2];
					challenge.multiplayerRequirements = new Challenge.MultiplayerRequirements { startTime = float.Parse(c[3]), activeDuration = float.Parse(c[4]), failOnComplete = bool.Parse(c[5]) };
					mission.challenges.Add(challenge);
				}
				// only the point rush scores points collected on the way
				if (!(versus is Mission_MultiplayerPointRush))
					continue;
				versus.pointsToWin = PointsToWin;
				CollectableChain chain = (CollectableChain)Child(typeof(CollectableChain), "chain_points", s_prefabs.transform);
				// (-30001 - 299) / (100000 + 1000) = -0.3.
				float slope = (Ground[1].y - Ground[0].y) / (Ground[1].x - Ground[0].x);
				for (int i = 0; i < PointChainLength; i++)
					Child(typeof(Collectable_Point), "point" + i, chain.transform).transform.localPosition = new Vector3(i, i * slope + 0.5f, 0f);
				versus.collectableChains = new List<CollectableChain> { chain };
			}
			// Rows add mounts after the first, e.g. the sled needs 2 stars on Jurassic Lark and 4
			// on Twister Canyon; the credits mission, which has no list yet, gets one made here.
			foreach (string[] m in StartingMounts.Select(m => m.Split(' ')).Where(m => m[0] == mission.name))
			{
				MissionStartingMount more = (MissionStartingMount)Child(typeof(MissionStartingMount), m[1], mission.transform);
				more.mission = mission;
				more.itemSetName = "equipment";
				more.startingMountName = m[2];
				more.requiredStars = int.Parse(m[3]);
				(mission.startingMounts = mission.startingMounts ?? new List<MissionStartingMount>()).Add(more);
			}
		}

		((Mission_Credits)missions.creditsMission).entries = CreditEntries.Select(e => e.Split(' ')).Select(e => {
			// Each entry is a label under the prefab root, named and texted with its term, and its
			// offset is the row's first number.
			UILabel text = (UILabel)Child(typeof(UILabel), e[1], s_prefabs.transform);
			text.text = e[1];
			// it shows its term's text, as the scene's credits labels do
			text.gameObject.AddComponent<Localize>().Term = e[1];
			return new Mission_Credits.Entry { prefab = text.gameObject, offset = int.Parse(e[0]) };
		}).ToArray();
		// a relive, by tokens, a video or a purchase, mounts the caught rider again, lit
		Item_InstantMount relive = (Item_InstantMount)Child(typeof(Item_InstantMount), "booster_relive", s_prefabs.transform);
		SetItem(relive, "gui_item_relive", 0, 0);
		relive.playerReferenceName = RelivePlayer;
		relive.startIgnited = true;
		missions.mainMissions.ForEach(m => m.secondChanceBoosters = new List<Item_Booster> { relive });
		// Ranks get empty rewards first, so a rank without a RankRewards row still has a non-null
		// array.
		Get<RankManager>().rankDescriptors = Ranks.Select(r => r.Split(' ')).Select(r => new RankManager.RankDescriptor { name = r[0], starsToComplete = int.Parse(r[1]), rewards = new Reward[0] }).ToArray();
		foreach (string[] r in RankRewards.Select(r => r.Split(' ')))
		{
			// Each reward is a child of the RankManager and replaces its rank's empty rewards; the
			// rank is found by name, so the row has to name one of Ranks.
			Reward_Coins reward = (Reward_Coins)Child(typeof(Reward_Coins), r[0] + "_reward", Get<RankManager>().transform);
			reward.coins = int.Parse(r[1]);
			Get<RankManager>().rankDescriptors.First(d => d.name == r[0]).rewards = new Reward[] { reward };
		}
		// GroupBy keeps first-appearance order, so the page sets and their pages follow
		// TutorialPages.
		Get<TutorialManager>().pageSets = TutorialPages.Select(r => r.Split(' ')).GroupBy(r => r[0]).Select(g => new TutorialManager.PageSet {
			name = g.Key, pages = g.Select(r => new TutorialManager.Page { textureName = r[1], description = r[2] }).ToArray() }).ToArray();
		Get<LeaderboardManager>().unitsStrings = UnitStrings.Select(r => r.Split(' ')).Select(r => new LeaderboardManager.UnitsString {
			units = (LeaderboardUnits)Enum.Parse(typeof(LeaderboardUnits), r[0]), singularString = r[1], pluralString = r[2] }).ToList();

		foreach (string stunt in Stunts)
			Child(TypeNamed(stunt), stunt, Get<StuntManager>().transform);
		// Only names are set; the first is the default.
		Get<ScreenTransitionManager>().transitions = Transitions.Select(t => new ScreenTransitionManager.Transition { name = t }).ToArray();
		GUIPiece_HubScreenBackground background = Get<GUIPiece_HubScreenBackground>();
		background.backgrounds = Backgrounds.Select(b => new GUIPiece_HubScreenBackground.Background { name = b }).ToList();
		// Each button is a child of the hub piece; its screen is the made component whose type
		// name matches the third column, and both fields are set by reflection, so each button
		// type needs public fields named screen and backgroundName.
		foreach (string row in HubButtons)
		{
			string[] p = row.Split(' ');
			Component button = Child(TypeNamed(p[0]), p[1], Get<GUIPiece_Hub>().transform);
			button.GetType().GetField("screen").SetValue(button, s_made.First(c => c.GetType().Name == p[2]));
			button.GetType().GetField("backgroundName").SetValue(button, p[3]);
		}
		// the hub title's video button
		((GUIButton)Child(typeof(GUIButton), "adverButton", Get<GUIPiece_HubScreenTitle>().transform)).Clicked += Get<GUIPiece_HubScreenTitle>().OnAdverButtonClicked;
		// the title's banners: the open event and the latest news
		Get<GUIScreen_Title>().notifications = new[] { GUITitleNotification.NotificationType.Event, GUITitleNotification.NotificationType.News }.Select(t => {
			// Named after the type in lower case, e.g. "eventNotification" and "newsNotification".
			GUITitleNotification banner = (GUITitleNotification)Child(typeof(GUITitleNotification), t.ToString().ToLowerInvariant() + "Notification", Get<GUIScreen_Title>().transform);
			banner.descriptor.type = t;
			return banner;
		}).ToList();
		Get<GUIScreen_HubSupport>().categories = SupportCategories.Select(c => c.Split(' ')).Select(c => new GUIScreen_HubSupport.Category { name = c[0], text = c[1] }).ToArray();
		// "icon set...": each tab lists the item sets it shows, e.g. the equipment tab shows
		// equipment and vehicle.
		Get<GUIScreen_HubShop>().tabs = ShopTabs.Select(t => t.Split(' ')).Select(t => new GUIScreen_HubShop.Tab { iconName = t[0], itemSetNames = t.Skip(1).ToArray() }).ToArray();
		// hub screens show the title bar and the counts
		foreach (string[] p in ScreenPieces.Concat(HubScreens.Select(h => h + " GUIPiece_HubScreenTitle GUIPiece_HubCoinCount GUIPiece_HubTokenCount")).Select(r => r.Split(' ')))
			((GUIScreen)s_made.First(c => c.name == p[0])).pieces = p.Skip(1).Select(n => (GUIPiece)s_made.First(c => c.name == n)).ToArray();
		// One font entry per language, holding only its name.
		Get<LocManager>().fontMap = Languages.Select(l => new LocManager.LanguageFontData { languageName = l }).ToArray();
		for (int i = 0; i < Languages.Length; i++)
			LocalizationManager.Translations[Languages[i]] = Texts.Select(t => t.Split('|')).ToDictionary(t => t[0], t => t[i + 1]);
		// a button a language, named after its first word ("ChineseButton"), under the language choice that the code shows itself
		GUIScreen_Tutorials tutorials = Get<GUIScreen_Tutorials>();
		// Made here so the language buttons have a parent; it waits for the code to show it.
		tutorials.chooseLanguageTransition = (GUITransition)Child(typeof(GUITransition), "chooseLanguageTransition", tutorials.transform);
		tutorials.chooseLanguageTransition.autoShow = false;
		tutorials.languageButtons = Languages.Select(l => {
			// Named after the language's first word, e.g. "Chinese (PRC)" gives "ChineseButton".
			GUIButton_Language button = (GUIButton_Language)Child(typeof(GUIButton_Language), l.Split(' ')[0] + "Button", tutorials.chooseLanguageTransition.transform);
			button.languageName = l;
			return button;
		}).ToArray();
		// A new tab replaces the one the screen held; its remaining fields, its transition among
		// them, are filled later by Fill.
		Get<GUIScreen_HubSettings>().languageSettingsTab = new GUIScreen_HubSettings.LanguageSettingsTab { languageButtons = Languages.Select(l => new GUIScreen_HubSettings.LanguageButtonData {
			languageName = l, languageButton = (GUIButton)Child(typeof(GUIButton), l.Split(' ')[0] + "Button", Get<GUIScreen_HubSettings>().transform) }).ToArray(),
			refreshOnLanguageChanged = TermLabels.Select(l => l.Split(' ')).Select(l => {
				// Each row adds a label under the screen named in its first column, e.g.
				// titleLabel under the support screen, showing the term SUPPORT_TITLE.
				Localize text = Child(typeof(UILabel), l[1], s_made.First(c => c.name == l[0]).transform).gameObject.AddComponent<Localize>();
				text.Term = l[2];
				return text;
			}).ToArray() };
		Get<GUIScreen_HubPhotos>().shareTextArray = ShareTexts;
		// The launcher is the screen shown first.
		Get<GUIScreenManager>().firstScreen = Get<GUIScreen_Launcher>();
		// a poke in the versus lobby says one of these over the player who poked ({0} names the one poked)
		Get<GUIScreen_HubVersus>().speechOnPokeSelf = new SpeechBag { lines = new[] { new CommentMessage { term = "MP_POKE_SELF" } } };
		Get<GUIScreen_HubVersus>().speechOnPokePlayer = new SpeechBag { lines = new[] { new CommentMessage { term = "MP_POKE_PLAYER" } } };
		// the titles of a failed host or join
		Get<GUIScreen_HubVersus>().popupTextFailedToHost = new GUIScreen_HubVersus.PopupText { title = "MP_FAILED_TO_HOST" };
		Get<GUIScreen_HubVersus>().popupTextFailedToJoin = new GUIScreen_HubVersus.PopupText { title = "MP_FAILED_TO_JOIN" };
		// the launcher gives the login this long
		Get<GUIScreen_Launcher>().onlineLoginMaxDelay = 10f;
	}

	static void SetItem(Item item, string icon, int coins, int tokens)
	{
		// Names become terms: costume_male gives COSTUME_MALE and COSTUME_MALE_DESCRIPTION, and
		// Mission_Main_PenguinPeaks gives MISSION_MAIN_PENGUINPEAKS, all terms of Texts.
		item.displayName = item.name.ToUpperInvariant();
		item.description = item.displayName + "_DESCRIPTION";
		item.iconName = icon;
		item.coinCost = coins;
		item.tokenCost = tokens;
	}

	// Fields a scene saves: public or [SerializeField], down to MonoBehaviour
	static IEnumerable<FieldInfo> SerialisedFields(Type type)
	{
		// Walks from the type up, stopping before the engine's base classes, so a subclass's
		// fields come before its bases'; readonly fields, [NonSerialized] ones and private fields
		// without [SerializeField] are skipped.
		for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
					yield return f;
	}

	/// <summary>
	/// A plain [Serializable] class Fill can make and fill: no string, array, collection, engine
	/// object, delegate or abstract class.
	/// </summary>
	static bool IsSerialisableClass(Type t)
	{
		return t.IsClass && t != typeof(string) && !t.IsArray && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
			&& !typeof(IEnumerable).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract;
	}

	/// <summary>
	/// What a scene load leaves in the fields the scene did not set: no null strings, arrays, lists
	/// or serialisable classes, and a placeholder child for each unset object reference. Objects the
	/// start made are referenced by type. Placeholders are filled the same way, to MaxDepth.
	/// </summary>
	static void Fill(object target, GameObject owner, int depth)
	{
		// The first Tabs row the target is an instance of, e.g. a GUIScreen_HubProfile+Tab; nested
		// types are named with "+".
		string[] tab = Tabs.Select(t => t.Split(' ')).FirstOrDefault(t => TypeNamed(t[0]).IsInstanceOfType(target));
		// contained fields come after their containers, a tab's content after its transition
		foreach (FieldInfo f in SerialisedFields(target.GetType()).OrderBy(g => Contained.Any(r => r.StartsWith(g.DeclaringType.Name + "." + g.Name + " ")) ? 2 : tab != null && g.Name != "transition" ? 1 : 0))
		{
			// A tab's own content goes under the object of its transition; the button and the
			// transition stay with the owner.
			GameObject place = tab == null || f.Name == tab[1] || f.Name == "transition" ? owner : ((Component)target.GetType().GetField("transition").GetValue(target)).gameObject;
			Type type = f.FieldType;
			object value = f.GetValue(target);
			string key = f.DeclaringType.Name + "." + f.Name;
			// A Refs entry overrides whatever the field holds, and the name has to match a made
			// component.
			string reference = Refs.FirstOrDefault(r => r.StartsWith(key + " "));
			if (reference != null)
			{
				f.SetValue(target, s_made.First(c => c.name == reference.Split(' ')[1]));
				continue;
			}
			if (type == typeof(string))
			{
				// Only null strings are set; a set string stays.
				if (value == null)
					f.SetValue(target, "");
			}
			else if (type.IsArray)
			{
				Array array = (Array)value;
				int size;
				// A new array is made when there is none, or when it is empty and ArraySizes lists
				// it; size stays 0 when it is not listed.
				if (array == null || (array.Length == 0 && ArraySizes.TryGetValue(key, out size)))
				{
					ArraySizes.TryGetValue(key, out size);
					array = Array.CreateInstance(type.GetElementType(), size);
					// Elements are named after the field and index, e.g. FlamePowerup.levels gets
					// levels0 and levels1.
					for (int i = 0; i < size; i++)
						array.SetValue(NewValue(type.GetElementType(), f.Name + i, place, depth), i);
					f.SetValue(target, array);
				}
				// Plain class elements are filled below the field's place; engine objects in an
				// array are not.
				foreach (object e in array)
					if (e != null && IsSerialisableClass(e.GetType()) && depth < MaxDepth)
						Fill(e, place, depth + 1);
			}
			else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				// A null list becomes an empty one; only elements already there are filled.
				if (value == null)
					f.SetValue(target, value = Activator.CreateInstance(type));
				foreach (object e in (IList)value)
					if (e != null && IsSerialisableClass(e.GetType()) && depth < MaxDepth)
						Fill(e, place, depth + 1);
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				// The engine's null check, so a destroyed object counts as unset;
				// [HideInInspector] fields stay empty, and object fields are made one level deeper
				// than other kinds.
				if (!(Object)value && !f.IsDefined(typeof(HideInInspector)) && depth <= MaxDepth)
				{
					// The container is read from the target, so it must already be set, which the
					// ordering above ensures; it can be a GameObject or a component.
					string container = Contained.FirstOrDefault(r => r.StartsWith(key + " "));
					object holder = container == null ? place : f.DeclaringType.GetField(container.Split(' ')[1]).GetValue(target);
					object made = NewValue(type, f.Name, holder is Component ? ((Component)holder).gameObject : (GameObject)holder, depth, key);
					// Left unset when NewValue gives null, e.g. for an item field, which only Refs
					// sets.
					if (made != null)
						f.SetValue(target, made);
					// Matched with the declaring type's full name, so a nested tab type reads e.g.
					// "GUIScreen_HubSettings+GeneralSettingsTab.musicButton".
					if (made is GUIButton && Toggles.Contains(f.DeclaringType.FullName + "." + f.Name))
						((GUIButton)made).toggleMode = GUIButton.ToggleMode.Toggle;
					// Transitions listed in ShownByCode, and each tab's transition, wait for the
					// code to show them.
					if (made is GUITransition && (ShownByCode.Contains(key) || tab != null && f.Name == "transition"))
						((GUITransition)made).autoShow = false;
				}
			}
			else if (IsSerialisableClass(type) && depth < MaxDepth)
			{
				// Non-public constructors are allowed too.
				if (value == null)
					f.SetValue(target, value = Activator.CreateInstance(type, true));
				// its objects sit under a child named after the field, so a path tells them apart
				Fill(value, place ? Holder(f.Name, place) : null, depth + 1);
			}
		}
	}

	// A made object of the type, or a placeholder: a child named after the field, or a template for a prefab
	static object NewValue(Type type, string name, GameObject owner, int depth, string key = null)
	{
		// A plain class comes back new and unfilled; callers fill it.
		if (IsSerialisableClass(type))
			return Activator.CreateInstance(type, true);
		if (!typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
			return null;
		// content is only referenced by name (Refs), any screen or piece by the tables; a screen, piece or
		// manager of its own type is the one the start made
		if (typeof(Item).IsAssignableFrom(type) || type == typeof(GUIScreen) || type == typeof(GUIPiece))
			return null;
		// FirstOrDefault: null when no made component fits.
		if (typeof(GUIScreen).IsAssignableFrom(type) || typeof(GUIPiece).IsAssignableFrom(type) || IsManager(type))
			return s_made.FirstOrDefault(c => type.IsInstanceOfType(c));
		// an asset (material, texture, sound, model...): what it references are prefabs
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			// An asset type without a parameterless constructor gets nothing.
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			// A ScriptableObject is filled with no owner, so each object it references becomes a
			// template.
			if (asset is ScriptableObject && depth < MaxDepth)
				Fill(asset, null, depth + 1);
			return asset;
		}
		// an object of a kind its owner already is (a player's dead player, not a transform, nor a transition in a tab,
		// whose content sits on the tab's transition) is a prefab too
		bool prefab = owner == null || PrefabFields.Contains(key) || (type != typeof(GameObject) && type != typeof(Transform) && type != typeof(GUITransition) && owner.GetComponent(type))
			|| PrefabWords.Take(type == typeof(GameObject) ? 4 : 2).Any(w => name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0);
		Type part;
		// List and reference fields hold their part in a sub-object rather than carrying it.
		bool holder = type == typeof(GUIElementList) || type == typeof(PrefabReference);
		// The "Owner.field" key is tried first; list and reference fields also match by field name
		// alone.
		bool hasPart = Parts.TryGetValue(key ?? "", out part) || (holder && Parts.TryGetValue(name, out part));
		// The component the placeholder carries: the listed part for an ordinary field, e.g.
		// Player.damagePlayer gets a Player_Tumble, nothing for a bare GameObject, otherwise the
		// field's own type.
		Type add = hasPart && !holder ? part : type == typeof(GameObject) ? null : type;
		// one template a kind, filled afresh as its own asset: that ends prefabs holding their own kind
		string kind = add == null ? "GameObject " + name : add.Name;
		GameObject go;
		if (prefab && s_templates.TryGetValue(kind, out go))
			return type == typeof(GameObject) ? (object)go : go.GetComponent(add);
		// Templates go under the prefab root and stay asleep; other placeholders are children of
		// their owner.
		go = Inactive(name, prefab ? s_prefabs.transform : owner.transform);
		go.SetActive(true);
		if (prefab)
		{
			// Registered before filling, so a field of the same kind found while filling reuses
			// it.
			s_templates[kind] = go;
			depth = 0;
		}
		// A Transform field gets the object's own transform; a bare GameObject field gets no
		// component.
		Component c = add == typeof(Transform) ? go.transform : add != null ? go.AddComponent(add) : null;
		if (c)
			AddExtras(c);
		// a renderer draws with a material
		if (c is Renderer)
			((Renderer)c).sharedMaterial = new Material { name = "sharedMaterial" };
		Type extra;
		if (PlaceholderExtras.TryGetValue(key ?? "", out extra))
			go.AddComponent(extra);
		if (c is GUIElementList && hasPart)
			((GUIElementList)c).elementPrefab = (GUIElement_Base)NewValue(part, "elementPrefab", go, depth + 1);
		if (c is PrefabReference && hasPart)
			((PrefabReference)c).prefab = ((Component)NewValue(part, "prefab", go, depth + 1)).gameObject;
		// components the one asked for requires are filled too
		foreach (Component part2 in go.GetComponents(typeof(MonoBehaviour)))
			if (depth < MaxDepth)
				Fill(part2, go, depth + 1);
		// GameObject fields get the object; others the component, which is null when none was
		// added.
		return type == typeof(GameObject) ? (object)go : c;
	}

	// A singleton or one of the game's manager bases
	static bool IsManager(Type type)
	{
		// Any class with Singleton<> anywhere in its base chain is a manager.
		for (Type t = type; t != null; t = t.BaseType)
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Singleton<>))
				return true;
		// A game type counts when a Managers type is it or derives from it, e.g. a manager's base
		// class, which then resolves to the made manager.
		return type.Assembly == typeof(Item).Assembly && Managers.Any(m => type.IsAssignableFrom(m));
	}
}
