/*
 * A shop keeper that sleeps in the level, wakes when the hero uses it, opens the shop interface
 * and holds a 16-slot stock that the hero can buy from, sell into or swap against inventory slots.
 * Awake caches singletons, adds a collider and a Clickable, and loads shared localized strings;
 * Start fills the stock from prefs saved per hero type or from random map draws. Update runs a
 * counter-driven cycle of waking, idle and sleeping. IsExchangeValid previews a drag between a
 * shop slot and an inventory slot and posts a status line, while ExchangeItems walks the same
 * cases and actually moves gold and items. SaveStock writes the stock back so a later Start can
 * restore it.
 */
using UnityEngine;

[AddComponentMenu("Usable Objects/Shop Keeper")]
public class ShopKeeper : UsableObject {
	
	/// <summary>
	/// Static flag shared by every keeper: Awake, Use and UseForced set it, DestroySelf clears it,
	/// and GetShopKeeper checks it before searching the scene.
	/// </summary>
	public static bool activeKeeper = false;
	
	/// <summary>
	/// Both flags start false, so Update begins in the idle branch and only enters sleep after 7
	/// unpaused seconds, even though Start already plays the Sleep animation.
	/// </summary>
	private bool sleeping = false;
	/// <summary>
	/// Seconds counted in the waking and idle states; Use and UseForced reset it to 0, and it keeps
	/// counting from about 1.5 when waking ends.
	/// </summary>
	private float wakeUpCounter = 0f;
	private bool wakingUp = false;
	/// <summary>
	/// Counts up to 1, then is reset to a random value in [-2, 0], so the idle "Antic" animation
	/// plays every 1 to 3 seconds.
	/// </summary>
	private float anticCounter = 0f;
	
	/// <summary>
	/// Time.time of the last refusal message in Use, used to show at most one message every 2
	/// seconds.
	/// </summary>
	protected float cannotTalkTime = 0f;
	
	private Hero hero;
	
	public NPCSounds npcSounds;
	
	protected PrpgShop shopInterface;
	
	protected bool talking = false;
	protected bool annoyed = false;
	protected float talkCounter = 0f;
	/// <summary>
	/// Timer for the floating "Z" while asleep: it fires past 0.6 and is reset to 0, or to -1 one
	/// time in four, giving gaps of 0.6 s or 1.6 s.
	/// </summary>
	private float effectCounter = 0f;
	
	/// <summary>
	/// Static localized strings shared by all keepers; Awake fills them once and uses
	/// cannotExchangeString being empty as the signal to load them.
	/// </summary>
	protected static string exchangeString = string.Empty;
	protected static string exchangeForString = string.Empty;
	protected static string soldForString = string.Empty;
	protected static string boughtForString = string.Empty;
    protected static string goldString = string.Empty;
    protected static string sellString = string.Empty;
    protected static string buyString = string.Empty;
    protected static string cannotAffordString = string.Empty;
    protected static string cannotSellString = string.Empty;
    protected static string cannotBuyString = string.Empty;
    protected static string cannotEquipString = string.Empty;
    protected static string cannotExchangeString = string.Empty;
    protected static string cannotCarryString = string.Empty;
    protected static string cannotUnequipWeaponString = string.Empty;
    protected static string cannotUnequipSpellString = string.Empty;
    protected static string cannotUnequipBowString = string.Empty;
    protected static string cannotUnequipCrystalString = string.Empty;
    protected static string cannotUnequipArrowsString = string.Empty;
	protected static string equipString = string.Empty;
	
	/// <summary>
	/// Shop stock; the index is the slot id used by the shop UI calls, and null marks an empty
	/// slot.
	/// </summary>
	private Item[] items = new Item[16];
	
	/// <summary>
	/// True when either the older shared flag key or the current hero type's flag key holds a
	/// positive value. Setting true marks only the current hero type; setting false clears both
	/// keys.
	/// </summary>
	public static bool HasSavedItems
	{
		  get {return (P31Prefs.GetInt ("PlayerProgress_ShopKeeperStockSaved", -1) > 0 || P31Prefs.GetInt ("PlayerProgress_ShopKeeperStockSaved_"+Map.heroType.ToString (), -1) > 0 );}
		  set {
				if ( value )
				{
					  P31Prefs.SetInt ("PlayerProgress_ShopKeeperStockSaved_"+Map.heroType.ToString (), 1 );
				}
				else
				{
					  P31Prefs.SetInt ("PlayerProgress_ShopKeeperStockSaved", -1 );
					  P31Prefs.SetInt ("PlayerProgress_ShopKeeperStockSaved_"+Map.heroType.ToString (), -1 );
				}
		  }
	}
	
	/// <summary>
	/// Returns null and logs an error unless a keeper has flagged itself active; otherwise takes
	/// the first ShopKeeper the scene search finds.
	/// </summary>
	public static ShopKeeper GetShopKeeper () {

		  if (activeKeeper) {
				return FindObjectOfType (typeof (ShopKeeper)) as ShopKeeper;		// Use "as" to cast it
		  }
		  
		  Debug.LogError ( "There is no shopkeeper yet!");
		  return null;
	}
	
	protected override void Awake () {
	
		  // Singleton references are cached here because Update, Use and the trade methods all use
		  // them without null checks.
		  map = SingletonLoader.GetMap ();
		  hero = SingletonLoader.GetHero ();
		  sound = SingletonLoader.GetSound ();
		  
		  // Fresh empty stock; Start fills it, so this has to run before Start, which Unity's
		  // Awake-then-Start order provides.
		  items = new Item[16];
		  for (int i=0; i<items.Length; i++)
		  {
				items[i] = null;
		  }
		  
		  // A sphere collider of radius 4.6 and a Clickable component are added at runtime rather
		  // than set up on the prefab.
		  SphereCollider sc = gameObject.AddComponent (typeof (SphereCollider)) as SphereCollider;
		  sc.radius = 4.6f;
		  
		  effectsController = SingletonLoader.GetEffectsController ();
		  
		  gameObject.AddComponent(typeof(Clickable));
		  activeKeeper = true;
		  
		  
		  // The strings are static, so only the first keeper loads them; if the lookup for this
		  // key returns an empty string, the block runs again on every Awake.
		  if ( cannotExchangeString.Length < 1 )
		  {
				equipString = Language.Get ("ITEM EQUIP");
				
				cannotAffordString = Language.Get ("ITEM CANNOTAFFORD");
				cannotExchangeString = Language.Get ("ITEM CANNOTEXCHANGE");
				cannotEquipString = Language.Get ("ITEM CANNOTEQUIP");
				buyString = Language.Get ("ITEM BUY");
				sellString = Language.Get ("ITEM SELL");
				exchangeString = Language.Get ("ITEM EXCHANGE");
				exchangeForString = Language.Get ("ITEM EXCHANGEFOR");
				soldForString = Language.Get ("ITEM SOLDFOR");
				boughtForString = Language.Get ("ITEM BOUGHTFOR");
				goldString = Language.Get ("ITEM GOLD");
				cannotUnequipWeaponString = Language.Get ("ITEM CANNOTUNEQUIPWEAPON");
				cannotUnequipArrowsString = Language.Get ("ITEM CANNOTUNEQUIPARROWS");
				cannotUnequipBowString = Language.Get ("ITEM CANNOTUNEQUIPBOW");
				cannotUnequipCrystalString = Language.Get ("ITEM CANNOTUNEQUIPCRYSTAL");
				cannotUnequipSpellString = Language.Get ("ITEM CANNOTUNEQUIPSPELL");
				cannotCarryString = Language.Get ("ITEM CANNOTCARRY");
				cannotSellString = Language.Get ("ITEM CANNOTSELL");
				cannotBuyString = Language.Get ("ITEM CANNOTBUY");
		  }
	}
	
	protected override void Update () {
		
		  // The base update runs first, then one of three mutually exclusive branches: waking,
		  // idle (awake but not waking) or sleeping.
		  base.Update ();
		  
		  // Waking branch; unlike the other two branches, it advances even while the scene is
		  // paused.
		  if (wakingUp)
		  {
				// The voice line is delayed 0.25 s after the wake so it follows the activation
				// sound PlaySound starts.
				if ( talking )
				{
					  talkCounter += Time.deltaTime;
					  if ( talkCounter > 0.25f )
					  {
							talking = false;
							if ( !annoyed )
							{
								  sound.PlaySoundExplosion (npcSounds.greetings, 0.7f);
							}
							else
							{
								  sound.PlaySoundExplosion (npcSounds.annoyed, 0.7f);
							}
					  }
				}
				// Once 1.5 s have passed, the keeper opens the shop and drops into the idle branch
				// with wakeUpCounter still near 1.5, so it falls asleep again after about 5.5 more
				// unpaused seconds.
				wakeUpCounter += Time.deltaTime;
				// Enough time has passed to allow them to appear alert
				if ( wakeUpCounter > 1.5f )
				{
					  wakingUp = false;
					  Interface.OpenShopInterface (this);
					  animation.CrossFade ("Idle", 0.2f);
				}
		  }
		  else if ( !sleeping )
		  {
				// Idle counters only advance while unpaused, so the keeper stays awake for as long
				// as the game is paused.
				if (!SceneController.isPaused)
				{
					  wakeUpCounter += Time.deltaTime;
					  anticCounter += Time.deltaTime;
					  if (anticCounter > 1f)
					  {
							anticCounter = -Random.value*2f;
							animation.CrossFade ("Antic", 0.2f);
					  }
					  
					  // After 7 s awake, the keeper returns to sleep, which makes Use and the
					  // usability check possible again.
					  if (wakeUpCounter > 7f)
					  {
							sleeping = true;
							wakingUp = false;
							
							animation.CrossFade ("Sleep", 1f);
					  }
				}
		  }
		  else if ( sleeping )
		  {
				// Sleeping branch: it only emits the floating "Z" text on a timer, and only while
				// unpaused.
				if (!SceneController.isPaused)
				{
					  effectCounter += Time.deltaTime;
					  if ( effectCounter > 0.6f )
					  {
							if (Random.value < 0.25f)
							{
								  effectCounter = -1f;
							}
							else
							{
								  effectCounter = 0;
							}
							// The "Z" is only spawned when the hero is within a box distance of
							// 15, which avoids text that would not be seen.
							if ( map.GetHeroMaxBoxDistance (x, z) < 15)
							{
								  map.MakeDamageText ("Z", x, 1.9f, z, new Color(0.3f, 0.3f, 0.3f, 1f));
							}
					  }
				}
		  }
	}
	
	private void Start () {
		  
		  // Restores saved stock only when a content controller exists to resolve item ids;
		  // without one it logs and falls back to a random stock.
		  animation.Play ("Sleep");
		  if ( HasSavedItems )
		  {
				ContentController contentController = SingletonLoader.GetContentController ();
				if ( contentController != null )
				{
					  LoadSavedItems (contentController);
				}
				else
				{
					  Debug.LogError ("There is no content controller ");
					  LoadRandomItems();
				}
		  }
		  else
		  {
				// A random stock is marked as shop items, so it sells at full cost; saved items
				// get that flag back from their own saved value.
				LoadRandomItems();
				for (int i=0; i<items.Length; i++)
				{
					  if (items[i] != null)
					  {
							items[i].SetToShopItem ();
					  }
				}
		  }
		  
		  // If there is an object to hide on use that carries a SpriteText, its label is set to
		  // the localized shop prompt.
		  if ( deactivateObjectOnUse != null )
		  {
				SpriteText ot = deactivateObjectOnUse.GetComponent<SpriteText> ();
				if ( ot != null )
				{
					  ot.Text = Language.Get ("SHOP SPEAK");
				}
		  }
	}
	
	/// <summary>
	/// Reads one of two key layouts: per hero type when that hero's flag is positive, otherwise the
	/// older keys without a hero type. For each of the 16 slots, an id below 0 leaves the slot
	/// empty as Awake made it.
	/// </summary>
	protected void LoadSavedItems (ContentController contentController) {
		  
		  if ( P31Prefs.GetInt ("PlayerProgress_ShopKeeperStockSaved_"+Map.heroType.ToString (), -1) > 0 )
		  {
				for (int i=0; i<16; i++)
				{
					  int id = P31Prefs.GetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i);
					  if ( id >= 0 )
					  {
							items[i] = contentController.GetUnlockableItem (id);
							
							// A missing variation reads as -1 and is logged; the item is still set
							// up with whatever level and variation were read.
							int variation = P31Prefs.GetInt ("Saved_ShopKeeperStock_ItemVariation_"+Map.heroType.ToString ()+"_"+i, -1);
							if ( items[i] != null )
							{
								  if ( variation >= 0 )
								  {
										items[i].randomVariation = variation;
								  }
								  else
								  {
										Debug.LogError ("Random Variation Broken "+items[i].name);
								  }
								  
								  int level = P31Prefs.GetInt ("Saved_ShopKeeperStock_ItemLevel_"+Map.heroType.ToString ()+"_"+i, -1);
								  if ( variation >= 0 )
								  {
										items[i].randomVariation = variation;
								  }
								  else
								  {
										Debug.LogError ("Inventory Item Random Level Broken "+items[i].name);
								  }
								  items[i].SetupValuesAtLevelAndVariation (level, variation);
								  
								  // A saved value of 1 means full-price shop stock; -1 or a
								  // missing value means the item is priced at a quarter of its
								  // cost.
								  int boughtItem = P31Prefs.GetInt ("Saved_ShopKeeperStock_BoughtItem_"+Map.heroType.ToString ()+"_"+i, -1);
								  if ( boughtItem > 0 )
								  {
										items[i].isShopItem = true;
								  }
								  else
								  {
										items[i].isShopItem = false;
								  }
								  
								  // Soul shards also restore their charge, defaulting to a maximum
								  // of 50 and a charge of 0 when no value was saved.
								  if ( items[i].unlockableType == UnlockableType.SoulShard )
								  {
										items[i].SetMaxCharge (P31Prefs.GetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i+"_MaxCharge", 50));
										items[i].SetCharge (P31Prefs.GetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i+"_Charge", 0));
								  }
							}
					  }
				}
		  }
		  else
		  {
				// Older layout: the same per-slot reads, using keys without the hero type. The
				// next SaveStock rewrites these items under the per-hero keys.
				Debug.LogError ("Load old stinky Items !!");
				for (int i=0; i<16; i++)
				{
					  int id = P31Prefs.GetInt ("Saved_ShopKeeperStock_"+i);
					  if ( id >= 0 )
					  {
							items[i] = contentController.GetUnlockableItem (id);
							
							int variation = P31Prefs.GetInt ("Saved_ShopKeeperStock_ItemVariation_"+i, -1);
							if ( items[i] != null )
							{
								  if ( variation >= 0 )
								  {
										items[i].randomVariation = variation;
								  }
								  else
								  {
										Debug.LogError ("Random Variation Broken "+items[i].name);
								  }
								  
								  int level = P31Prefs.GetInt ("Saved_ShopKeeperStock_ItemLevel_"+i, -1);
								  if ( variation >= 0 )
								  {
										items[i].randomVariation = variation;
								  }
								  else
								  {
										Debug.LogError ("Inventory Item Random Level Broken "+items[i].name);
								  }
								  items[i].SetupValuesAtLevelAndVariation (level, variation);
								  
								  int boughtItem = P31Prefs.GetInt ("Saved_ShopKeeperStock_BoughtItem_"+i, -1);
								  if ( boughtItem > 0 )
								  {
										items[i].isShopItem = true;
								  }
								  else
								  {
										items[i].isShopItem = false;
								  }
								  
								  if ( items[i].unlockableType == UnlockableType.SoulShard )
								  {
										items[i].SetMaxCharge (P31Prefs.GetInt ("Saved_ShopKeeperStock_"+i+"_MaxCharge", 50));
										items[i].SetCharge (P31Prefs.GetInt ("Saved_ShopKeeperStock_"+i+"_Charge", 0));
								  }
							}
					  }
				}
		  }
	}
	
	/// <summary>
	/// Saves the stock under keys that include the current hero type, so each hero type keeps its
	/// own shop.
	/// </summary>
	public void SaveStock () {
		  if ( items != null )
		  {
				// Clearing the older flag leaves HasSavedItems depending on the per-hero flag set
				// at the end of this method.
				P31Prefs.SetInt ("PlayerProgress_ShopKeeperStockSaved", -1 );		// Make old saves not work anymore
				for (int i=0; i<16; i++)
				{
					  if ( items[i] != null )
					  {
							P31Prefs.SetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i, items[i].unlockableID);
							P31Prefs.SetInt ("Saved_ShopKeeperStock_ItemLevel_"+Map.heroType.ToString ()+"_"+i, items[i].randomLevel);
							P31Prefs.SetInt ("Saved_ShopKeeperStock_ItemVariation_"+Map.heroType.ToString ()+"_"+i, items[i].randomVariation);
							// Stores the shop-item flag as 1 or -1, matching the > 0 test in
							// LoadSavedItems.
							P31Prefs.SetInt ("Saved_ShopKeeperStock_BoughtItem_"+Map.heroType.ToString ()+"_"+i, items[i].isShopItem ? 1 : -1);
							
							if ( items[i].unlockableType == UnlockableType.SoulShard )
							{
								  P31Prefs.SetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i+"_Charge", items[i].GetCharge ());
								  P31Prefs.SetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i+"_MaxCharge", items[i].GetMaxCharge ());
							}
					  }
					  else
					  {
							// Empty slots write -1 under both the per-hero key and the older key,
							// so neither layout brings back an item that has since been bought.
							P31Prefs.SetInt ("Saved_ShopKeeperStock_"+Map.heroType.ToString ()+"_"+i, -1);
							P31Prefs.SetInt ("Saved_ShopKeeperStock_"+i, -1);
					  }
				}
				HasSavedItems = true;
		  }
	}
	
	/// <summary>
	/// Load random items onto the shopkeeper
	/// </summary>
	protected void LoadRandomItems () {
		
		  if ( hero != null )
		  {
				if ( Random.value > 0.5f )
				{
					  AddItem (map.GetCheapItem (hero.GetHeroType (), 0));
				}
				else
				{
					  AddItem (map.GetCheapItem (hero.GetHeroType (), 2));
				}
				
				if ( Random.value > 0.5f )
				{
					  AddItem (map.GetCheapItem (hero.GetHeroType (), 1));
				}
				else
				{
					  AddItem (map.GetCheapItem (hero.GetHeroType (), 3));
				}
				
				// Special item 2 is picked 70% of the time; otherwise item 0 or item 1, at 15%
				// each.
				if ( Random.value > 0.3f )
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 2));
				}
				else if ( Random.value > 0.5f )
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 0));
				}
				else
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 1));
				}
				
				if ( Random.value > 0.5f)
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 5));
				}
				else
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 3));
				}
				if ( Random.value > 0.5f )
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 6));
				}
				
				// Soul shard chance is 0.1 plus 0.15 per map number, capped at +0.4 (map 2 gives
				// 0.4, map 3 or higher gives 0.5), and only if the hero has no shard yet.
				// Otherwise special item 7 or 4 is picked at even odds.
				if ( Random.value < 0.1f + Mathf.Clamp ((GameController.GetMapNumber ()*0.15f), 0, 0.4f) && !hero.HasSoulShard () )
				{
					  AddItem (map.GetSoulShard ());
				}
				else if ( Random.value > 0.5f )
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 7));
				}
				else
				{
					  AddItem (map.GetSpecialItem (hero.GetHeroType (), 4));
				}
		  }
	}
	
	/// <summary>
	/// Usable only while asleep with no enemy within 9 units.
	/// </summary>
	public override bool IsXperiaUsable () {
		
		  return (sleeping && !map.IsEnemyWithin (x, z, 9f));
	}
	
	public override string GetUseMessage () {
	
		  return "SHOP";
	}
	
	/// <summary>
	/// The hero uses the shop keper to buy and sell items
	/// </summary>
	public override bool Use () {

		  // Acts only on a sleeping keeper with the hero inside a 4-unit square box on x and z.
		  // Use always returns false, whether or not the keeper woke.
		  if (sleeping  &&  Mathf.Abs(hero.x - x) < 4f  &&  Mathf.Abs(hero.z - z) < 4f) {
				// Don't allow shops to use if monsters are nearby
				if (!map.IsEnemyWithin (x, z, 9f))
				{
					  activeKeeper = true;
					  
					  // The object marked for hiding on use is hidden with a cyan particle burst,
					  // but only if it is still active.
					  if (deactivateObjectOnUse != null && deactivateObjectOnUse.active) {
							Color cg = Color.cyan;
							effectsController.MakeHolyParticles (deactivateObjectOnUse.transform.position.x, deactivateObjectOnUse.transform.position.y, deactivateObjectOnUse.transform.position.z, 0.15f, Vector3.up, 20, cg);
							deactivateObjectOnUse.SetActiveRecursively (false);
					  }
					  
					  // Starts the waking state; Update opens the shop interface 1.5 s later.
					  wakingUp = true;
					  sleeping = false;
					  wakeUpCounter = 0f;
					  
					  animation.CrossFade ("WakeUp", 0.25f);
					  
					  // PlaySound runs before used is set, so the first wake always greets
					  // normally; any later wake through Use counts as already used.
					  PlaySound ();
					  used = true;
					  
					  effectsController.MakeTwinkleParticles (x, 0.5f, z, 0.5f, 4f, 1f, 20);
				}
				else
				{
					  // Refusal text appears at most once every 2 seconds, picked at even odds
					  // from two localized lines.
					  if (Time.time - cannotTalkTime > 2f)
					  {
							cannotTalkTime = Time.time;
							if (Random.value < 0.5f)
							{
								  map.MakeDamageText (Language.Get ("KNIGHT CANNOT2"), x, 2f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
							}
							else
							{
								  map.MakeDamageText (Language.Get ("KNIGHT CANNOT1"), x, 2f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
							}
					  }
				}
		  }
		  
		  return false;
		  
	}
	
	/// <summary>
	/// The activation effect always plays. A voice line is always queued on the first use; after
	/// that it is queued about 66% of the time and marked annoyed.
	/// </summary>
	protected override void PlaySound () {
		  if ( npcSounds != null )
		  {
				sound.PlaySoundEffect (npcSounds.activateEffect, 0.33f);
				if ( Random.value > 0.34f || !used )
				{
					  talking = true;
					  talkCounter = 0f;
					  if ( used )
					  {
							annoyed = true;
					  }
				}
		  }
		  else
		  {
				Debug.LogError ("ShopKeeper has no sounds ");
		  }
	}
	
	/// <summary>
	/// Unlike Use, this works from a 10-unit box and whenever the keeper is not already waking,
	/// including the idle state, so it can restart the wake and reopen the shop. It does not set
	/// used, and its refusal text is not rate-limited.
	/// </summary>
	public override void UseForced () {
		
		  if (!wakingUp && (Mathf.Abs(hero.x - x) < 10f) && (Mathf.Abs(hero.z - z) < 10f)) {
				if (!map.IsEnemyWithin (x, z, 9f))
				{
					  if (deactivateObjectOnUse != null && deactivateObjectOnUse.active) {
							Color cg = Color.cyan;
							effectsController.MakeHolyParticles (deactivateObjectOnUse.transform.position.x, deactivateObjectOnUse.transform.position.y, deactivateObjectOnUse.transform.position.z, 0.15f, Vector3.up, 20, cg);
							deactivateObjectOnUse.SetActiveRecursively (false);
					  }
					  
					  activeKeeper = true;
					  wakingUp = true;
					  sleeping = false;
					  wakeUpCounter = 0f;
					  
					  animation.CrossFade ("WakeUp", 0.25f);
					  
					  PlaySound ();
					  effectsController.MakeTwinkleParticles (x, 0.5f, z, 0.5f, 4f, 1f, 20);
				}
				else
				{
					  if (Random.value < 0.5f)
					  {
							map.MakeDamageText (Language.Get ("KNIGHT CANNOT2"), x, 2f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
					  }
					  else
					  {
							map.MakeDamageText (Language.Get ("KNIGHT CANNOT1"), x, 2f, z, new Color(0.5f, 0.4f, 0.16f, 0.5f));
					  }
				}
		  }
	}
	
	/// <summary>
	/// Finds the shop UI on first use and caches it; if none exists, the text is dropped.
	/// </summary>
	protected void ChangeStatsText (string text) {
		  if ( shopInterface == null )
		  {
				shopInterface = FindObjectOfType (typeof (PrpgShop)) as PrpgShop;		// Use "as" to cast it
		  }
		  if (shopInterface != null)
		  {
				shopInterface.SetStatsText ( text );
		  }
	}
	
	/// <summary>
	/// Preview of ExchangeItems with the same case split: it posts a status line and reports
	/// success without moving items or gold.
	/// </summary>
	public bool IsExchangeValid (int shopSlotId, int inventorySlotId ) {
		  
		  if ( items[shopSlotId] == null  &&  hero.GetInventory ().GetItem (inventorySlotId) == null )
		  {
				return false;
		  }
		  
		  // Empty shop slot means selling. Slots 12 and 13 are treated as equipped slots that
		  // cannot be sold, except that a BattleMage may sell from 13: BattleMage with slot 13
		  // makes the third test true, while BladeMaster with slot 13 fails all three.
		  if ( items[shopSlotId] == null )
		  {
				if ( inventorySlotId < 12  ||  inventorySlotId > 13 || (Map.heroType == HeroType.BattleMage && inventorySlotId != 12))
				{
					  ChangeStatsText ( "<ice>"+sellString+"<>" );
					  return true;
				}
				else
				{
					  // Picks the refusal message by hero type; other hero types get no message
					  // here.
					  if (inventorySlotId == 12) {
							if ( Map.heroType == HeroType.BladeMaster )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipWeaponString+"<>" );
							}
							if ( Map.heroType == HeroType.BattleMage )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipSpellString+"<>" );
							}
							if ( Map.heroType == HeroType.DarkRanger )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipBowString+"<>" );
							}
					  }
					  if (inventorySlotId == 13) {
							if ( Map.heroType == HeroType.BladeMaster )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipWeaponString+"<>" );
							}
							if ( Map.heroType == HeroType.BattleMage )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipCrystalString+"<>" );
							}
							if ( Map.heroType == HeroType.DarkRanger )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipArrowsString+"<>" );
							}
					  }
				}
				return false;
		  }
		  
		  // Empty inventory slot means buying.
		  if ( hero.GetInventory ().GetItem (inventorySlotId) == null )
		  {
				if ( items[shopSlotId].CanMoveTo (inventorySlotId) )
				{
					  // Shop items sell at full cost, others at a quarter with integer division: a
					  // cost of 10 gives 2.
					  int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
					  
					  if ( Inventory.HasGold (cost) )
					  {
							ChangeStatsText ( "<ice>"+buyString+"<>" );
							
							return true;
					  }
					  else
					  {
							ChangeStatsText ( "<hot>"+cannotAffordString+"<>" );
							return false;
					  }
				}
				else
				{
					  // Slot indexes of 12 and above are the equipment slots, so the refusal reads
					  // as "cannot equip" there and "cannot carry" elsewhere.
					  if ( inventorySlotId >= 12 )
					  {
							ChangeStatsText ( "<hot>"+cannotEquipString+"<>" );
					  }
					  else
					  {
							ChangeStatsText ( "<hot>"+cannotCarryString+"<>" );
					  }
				}
				return false;
		  }
		  else
		  {
				// Swap case: allowed if gold plus the inventory item's resale value covers the
				// price; with 5 gold, an item worth 3 and a price of 8, 5 + 3 = 8 passes.
				if ( items[shopSlotId].CanMoveTo (inventorySlotId) )
				{
					  Item inventoryItem = hero.GetInventory ().GetItem (inventorySlotId);
					  int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
					  int sold = (inventoryItem.isShopItem) ? inventoryItem.cost : inventoryItem.cost / 4;
					  if ( Inventory.gold + sold >= cost )
					  {
							ChangeStatsText ( "<ice>"+exchangeString+"<>" );
							return true;
					  }
					  else
					  {
							ChangeStatsText ( "<hot>"+cannotExchangeString+"<>" );
							
							return false;
					  }
				}
				else
				{
					  ChangeStatsText ( "<hot>"+cannotEquipString+"<>" );
					  return false;
				}
		  }
	}
	
	/// <summary>
	/// Carries out a drag between a shop slot and an inventory slot. fromInventory says which side
	/// the drag started on, and that decides whether a two-way drop prefers buying, selling or
	/// swapping.
	/// </summary>
	public bool ExchangeItems (int shopSlotId, int inventorySlotId, bool fromInventory ) {
		  
		  if ( items[shopSlotId] == null  &&  hero.GetInventory ().GetItem (inventorySlotId) == null )
		  {
				return false;
		  }
		  
		  if ( items[shopSlotId] == null )
		  {
				if ( inventorySlotId < 12  ||  inventorySlotId > 13 || (Map.heroType == HeroType.BattleMage && inventorySlotId != 12))
				{
					  // The sale price is read before SellItem, because SellItem removes the item
					  // from the inventory.
					  int cost = (hero.GetInventory().GetItem(inventorySlotId).isShopItem) ? hero.GetInventory().GetItem(inventorySlotId).cost : hero.GetInventory().GetItem(inventorySlotId).cost / 4;
					  bool sold = SellItem ( hero.GetInventory().GetItem(inventorySlotId), inventorySlotId );
					  if ( sold )
					  {
							ChangeStatsText ( "<gold>"+soldForString+" "+cost+" "+goldString+"<>" );
					  }
					  else
					  {
							ChangeStatsText ( "<hot>"+cannotSellString+"<>" );
					  }
					  return sold;
				}
				else
				{
					  if (inventorySlotId == 12) {
							if ( Map.heroType == HeroType.BladeMaster )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipWeaponString+"<>" );
							}
							if ( Map.heroType == HeroType.BattleMage )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipSpellString+"<>" );
							}
							if ( Map.heroType == HeroType.DarkRanger )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipBowString+"<>" );
							}
					  }
					  if (inventorySlotId == 13) {
							if ( Map.heroType == HeroType.BladeMaster )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipWeaponString+"<>" );
							}
							if ( Map.heroType == HeroType.BattleMage )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipCrystalString+"<>" );
							}
							if ( Map.heroType == HeroType.DarkRanger )
							{
								  ChangeStatsText ( "<hot>"+cannotUnequipArrowsString+"<>" );
							}
					  }
				}
				return false;
		  }
		  
		  // Buying into an empty inventory slot goes through BuyItem, which charges gold only
		  // after the inventory accepts the item.
		  if ( hero.GetInventory ().GetItem (inventorySlotId) == null )
		  {
				if ( items[shopSlotId].CanMoveTo (inventorySlotId) )
				{
					  int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
					  bool bought = BuyItem(shopSlotId, inventorySlotId);
					  if ( !bought )
					  {
							ChangeStatsText ( "<hot>"+cannotAffordString+"<>" );
					  }
					  else
					  {
							ChangeStatsText ( "<gold>"+boughtForString+" "+cost+" "+goldString+"<>" );
					  }
					  return bought;
				}
				else
				{
					  ChangeStatsText ( "<hot>"+cannotEquipString+"<>" );
				}
				return false;
		  }
		  else
		  {
				// Both slots hold items. cannotAfford records a failed attempt so the final
				// message can explain it.
				bool cannotAfford = false;
				// Dragged from the shop: it first tries to buy into any empty inventory slot,
				// which keeps the targeted item, and only swaps when there is no room or the buy
				// fails.
				if ( !fromInventory )
				{
					  int emptySlot = hero.GetInventory ().GetEmptySlot ();
					  if ( emptySlot >= 0 )
					  {
							int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
							bool bought = BuyItem(shopSlotId, emptySlot);
							if ( bought )
							{
								  ChangeStatsText ( "<gold>"+boughtForString+" "+cost+" "+goldString+"<>" );
							}
							if ( bought )
							{
								  return true;
							}
							cannotAfford = true;
					  }
					  
					  if ( items[shopSlotId].CanMoveTo (inventorySlotId) )
					  {
							Item inventoryItem = hero.GetInventory ().GetItem (inventorySlotId);
							int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
							int sold = (inventoryItem.isShopItem) ? inventoryItem.cost : inventoryItem.cost / 4;
							// Net price of the swap: price 20 against an item worth 5 charges 15
							// gold.
							int exchangedCost = cost - sold;
							if ( Inventory.HasGold (exchangedCost) )
							{
								  Inventory.AddGold ( -exchangedCost );
								  
								  hero.GetInventory ().RemoveItem (inventorySlotId);
								  hero.GetInventory ().AddItem (items[shopSlotId], inventorySlotId);
								  
								  items[shopSlotId] = inventoryItem;
								  ChangeStatsText ( "<gold>"+exchangeForString+" "+exchangedCost+" "+goldString+"<>" );
								  
								  return true;
							}
							cannotAfford = true;
					  }
				}
				else
				{
					  // Dragged from a carried (non-equipment) slot: if the shop has an empty slot
					  // among 0 to 11, the item is sold instead of swapped. The loop ends on the
					  // lowest empty index, but only its presence matters, since SellItem places
					  // the item through AddItem.
					  if (inventorySlotId < 12)
					  {
							int shopEmptySlot = -1;
							for (int i=11; i>=0; i--)
							{
								  if ( items[i] == null )
								  {
										shopEmptySlot = i;
								  }
							}
							if ( shopEmptySlot >= 0 )
							{
								  int cost = (hero.GetInventory().GetItem(inventorySlotId).isShopItem) ? hero.GetInventory().GetItem(inventorySlotId).cost : hero.GetInventory().GetItem(inventorySlotId).cost / 4;
								  bool sold = SellItem ( hero.GetInventory().GetItem(inventorySlotId), inventorySlotId );
								  if ( sold )
								  {
										ChangeStatsText ( "<gold>"+soldForString+" "+cost+" "+goldString+"<>" );
								  }
								  else
								  {
										ChangeStatsText ( "<hot>"+cannotSellString+"<>" );
								  }
								  return sold;
							}
					  }
				}
				
				// Fallback swap for both drag directions: gold changes by sold minus price, and
				// the two items trade places.
				if ( items[shopSlotId].CanMoveTo (inventorySlotId) )
				{
					  Item inventoryItem = hero.GetInventory ().GetItem (inventorySlotId);
					  int sold = (inventoryItem.isShopItem) ? inventoryItem.cost : inventoryItem.cost / 4;
					  int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
					  if ( Inventory.gold+sold >= cost )
					  {
							Inventory.AddGold ( sold - cost );
							
							hero.GetInventory ().RemoveItem (inventorySlotId);
							hero.GetInventory ().AddItem (items[shopSlotId], inventorySlotId);
							
							items[shopSlotId] = inventoryItem;
							// The displayed figure is sold minus price, so it is negative when the
							// hero pays.
							ChangeStatsText ( "<ice>"+exchangeForString+" "+(sold-cost)+" "+goldString+"<>" );
							
							return true;
					  }
					  ChangeStatsText ( "<hot>"+cannotAffordString+"<>" );
					  return false;
				}
				
				// Reached only when the shop item cannot go into the target slot; it reports a
				// failed earlier purchase if there was one.
				if ( cannotAfford )
				{
					  ChangeStatsText ( "<hot>"+cannotAffordString+"<>" );
				}
		  }
		  
		  return false;
	}
	
	/// <summary>
	/// The shop takes the item first; only if it fits are the sale scored, the resale price paid
	/// and the item removed from the inventory, so a full shop leaves everything unchanged.
	/// </summary>
	private bool SellItem (Item item, int inventorySlotId ) {
		  
		  bool addedItem = AddItem (item);
		  if (addedItem)
		  {
				Scoring.RegisterShopkeeperSale ();
				int cost = (item.isShopItem) ? item.cost : item.cost / 4;
				Inventory.AddGold (cost);
				hero.GetInventory ().RemoveItem (inventorySlotId);
				return true;
		  }
		  return false;
	}
	
	/// <summary>
	/// Buys into whichever inventory slot AddItem chooses and clears the stock slot that holds this
	/// exact item reference.
	/// </summary>
	private bool BuyItem (Item item) {
		  int cost = (item.isShopItem) ? item.cost : item.cost / 4;
		  if ( Inventory.HasGold (cost) )
		  {
				if ( Inventory.RemoveGold (cost) )
				{
					  bool addedItem = hero.GetInventory ().AddItem (item);
					  if ( addedItem )
					  {
							for (int i=0; i<items.Length; i++)
							{
								  if (items[i] == item) {
										items[i] = null;
										return true;
								  }
							}
					  }
				}
		  }
		  
		  return false;
	}
	
	/// <summary>
	/// The inventory must accept the item before gold is removed and the stock slot is cleared, so
	/// a failed add costs nothing.
	/// </summary>
	private bool BuyItem (int shopSlotId, int inventorySlotId ) {
		  
		  if ( items[shopSlotId] == null )
		  {
				return false;
		  }
		  
		  int cost = (items[shopSlotId].isShopItem) ? items[shopSlotId].cost : items[shopSlotId].cost / 4;
		  if ( Inventory.HasGold (cost) )
		  {
				if ( hero.GetInventory ().AddItem (items[shopSlotId], inventorySlotId) )
				{
					  Inventory.RemoveGold (cost);
					  items[shopSlotId] = null;
					  return true;
				}
		  }
		  return false;
	}
	
	/// <summary>
	/// Puts the item in the first empty slot of all 16; returns false when the stock is full.
	/// </summary>
	private bool AddItem (Item item) {
		  for (int i=0; i<items.Length; i++)
		  {
				if (items[i] == null)
				{
					  items[i] = item;
					  return true;
				}
		  }
		  return false;
	}
	
	/// <summary>
	/// Null for an out-of-range id or an empty slot.
	/// </summary>
	public Texture GetItemTexture (int id) {
		  if (id >= 0  &&  id < items.Length  &&  items[id] != null) {
				return items[id].itemIcon;
		  }
		  return null;	
	}
	
	public Texture GetItemSelectedTexture (int id) {
		  if (id >= 0  &&  id < items.Length) {
		  }
		  return null;	
	}
	
	public ItemType GetItemType (int id) {
		  if (id >= 0  &&  id < items.Length) {
				return items[id].itemType;
		  }
		  return ItemType.None;	
	}
	
	/// <summary>
	/// Null for an out-of-range id as well as for an empty slot.
	/// </summary>
	public Item GetItem (int id) {
		  if (id >= 0  &&  id < items.Length) {
				return items[id];
		  }
		  return null;	
	}
	
	public bool HasItem (int id) {
		  if (id >= 0  &&  id < items.Length) {
				return (items[id] != null);
		  }
		  return false;	
	}
	
	/// <summary>
	/// Matches by reference, not by item id.
	/// </summary>
	public bool HasItem (Item item) {
		  for (int i=0; i<items.Length; i++)
		  {
				if ( items[i] != null  &&  items[i] == item )
				{
					  return true;
				}
		  }
		  return false;
	}
	
	public string GetItemDescription (int id) {
		  if (id >= 0  &&  id < items.Length) {
				return items[id].Description;
		  }
		  return string.Empty;
	}
	
	/// <summary>
	/// Asks each stocked item to rebuild its description; empty slots are skipped.
	/// </summary>
	public void NewDescriptions () {
		  
		  for (int i=0; i<items.Length; i++)
		  {
				if ( items[i] != null)
				{
					  items[i].NewDescription ();					
				}
		  }
	}
	
	/// <summary>
	/// Empties and drops the stock and clears the shared active flag before the base teardown, so
	/// GetShopKeeper stops searching for this keeper.
	/// </summary>
	public override void DestroySelf () {
		  
		  if ( items != null )
		  {
				for (int i=0; i<items.Length; i++)
				{
					  items[i] = null;
				}
		  }
		  items = null;
		  
		  activeKeeper = false;
		  
		  base.DestroySelf ();
	}
}
