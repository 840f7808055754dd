/*
 * A flying minion that hovers, steers toward its target and fires a charged beam projectile. Start
 * registers the beam prefab with the projectile controller and builds the damage object.
 * CalculateMovement picks when to call Attack, which spawns the projectile and switches to
 * Attacking. RunAttack then drives three phases: an anticipation countdown that charges the beam,
 * a single ExecuteAttack that releases it and deals damage, and a cooldown that returns the minion
 * to Moving. Every interrupting call (hurt, death, retreat, panic, berserk, deactivate) goes
 * through CancelProjectile, so no charging beam is left behind.
 */
using UnityEngine;

public class Beholder : Minion {
	
	protected float hoverCounter = 0f;
	
	protected bool invisible = false;
	protected bool transitioning = false;
	
	public Material fadeMaterial;
	public Material glowMaterial;
	
	protected float alpha = 1f;
	public Color fadeColor = Color.white;
	protected float deathM = 1f;
	
	protected float attackCoolDown = 0f;
	protected bool hitHeroAlready = false;
	
	protected float attackFollowThrough = 1f;
	protected float appearDelay = 0.5f;
	protected float fadeSpeed = 4f;
	
	protected Projectile projectile;
	protected float attackAngle;
	protected float attackSoundChance = 0.5f;
	
	protected float m;
	public  DamageObject beamDamageObject;
	protected float attackArea = 1f;
	
	public int damage = 4;
	protected int currentBeamDamage = 4;
	
	public ProjectileInfo projectileInfo;
	public Projectile evilBeamPrefab;
	public float projectileMaxCharge = 0.3f;
	public bool useMinAttackRange;
	
	protected override void Start() {
		base.Start();
		currentBeamDamage = damage;
		SetupDamageObjects();
		projectileController.AddMinionProjectile( evilBeamPrefab );
		projectileInfo.type = ProjectileType.MinionProjectile;
	}
	
	protected override void SetupDamageObjects() {
		// Built from currentBeamDamage, so Start copies damage into it first; the same damage
		// object is passed to every projectile this minion spawns.
		beamDamageObject=new DamageObject(currentBeamDamage);
	}
	
	public override bool Restart (Point p, Point heroPoint, Point sPoint, Swarm swarm){
		
		// INIT
		currentBeamDamage = damage;
		// The visual reset below runs only when the base restart reports success, and the returned
		// status is passed on unchanged.
		bool status = base.Restart(p, heroPoint, sPoint, swarm);
		
		if (status == true){
			deathM = 1;
			alpha = 0;
			unitRenderer.enabled = true;
			thinkCounterMovement = 0;
			RevertToSharedMaterial();
			transform.localScale = new Vector3(xScale, yScale, zScale);

		}
		
		return status;
	}

	protected override void AnimateMovement() {
	}
	
	protected override void CalculateVelocity(){
		// Uses xDiff and zDiff as they were last set, before the updates on the following lines.
		targetAngle = (Math.GetAngle(-xDiff, zDiff ) / Mathf.PI) * 180 - 90;

		xDiff = xTarget - x;
		zDiff = zTarget - z;
		dist = Mathf.Sqrt(xDiff * xDiff + zDiff *zDiff);
		yEuler = Mathf.LerpAngle(yEuler, targetAngle, t);
		Vector2 temp = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed); // speed
		// Blends xI and zI toward the heading vector at movementSpeed with weight t*4; for
		// example, t = 0.05 moves them 20% of the way each call.
		xI = xI * (1-t*4f) + temp.x * t * 4f ;
		zI = zI * (1-t*4f) + temp.y * t * 4f;
		
	}
	
	protected override void CalculateMovement() {
		transform.localScale = new Vector3(Mathf.Lerp(transform.localScale.x, xScale, t*8f), Mathf.Lerp(transform.localScale.y, yScale, t*8f), Mathf.Lerp(transform.localScale.z, zScale, t*8f));
		ThinkMovement();
		CalculateVelocity();
		AnimateMovement();
		// The target position is refreshed only inside attackArea, and the distance is recomputed
		// against it before the range test.
		if (targetingUnit && dist < attackArea){
			xTarget = targetUnit.x;
			zTarget = targetUnit.z;
			xDiff = xTarget - x;
			zDiff = zTarget - z;
			dist = Mathf.Sqrt(xDiff * xDiff + zDiff *zDiff);
			// With useMinAttackRange set, the minion attacks only between a quarter of attackRange
			// and attackRange; with attackRange 4, that is between 1 and 4.
			if (dist < attackRange && (useMinAttackRange == false || dist > attackRange * 0.25f)) {
				if (attackDelayCounter <= 0) {
					Attack();
					// Stop
					xI *= 0.5f;
					zI *= 0.5f;
					
				} else {
					// While the attack delay is still running, the minion keeps Moving and
					// actionCounter is refilled with attackDelay.
					actionType = ActionType.Moving;
					actionCounter = attackDelay;
				}
			} else {
				thinkCounterMovement = 0;
			}
		}
		
		AnimateAirTime();
	}
	
	public override void Deactivate(){
		CancelProjectile();
		
		base.Deactivate();
	}
	
	protected override void AnimateAngle() {
		// Set angle
		if (actionType == ActionType.Moving) {
			if (yEuler < 0) {
				yEuler += 360;
			} else if (yEuler > 360) {
				yEuler -= 360;
			}
			
			yEuler = Mathf.LerpAngle(yEuler, targetAngle, t*5f * (1f - attackFollowThrough)); // turning speed
			
			transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
		}
		else if (actionType == ActionType.Attacking){
			if (actionCounter>0){
				yEuler = Mathf.LerpAngle(yEuler, attackAngle, t*12);
				transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
			}else{
				transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
			}
		}
	}
	
	protected override void AnimateAngleLurk(){
		yEuler = Mathf.LerpAngle(yEuler, targetAngle, t*5); // turning speed
		transform.eulerAngles = new Vector3(xEuler, yEuler, zEuler);
	}
	
	protected override void AnimateAirTime(){
		hoverCounter += t*4f;
		
		// When low and not rising fast, the minion bobs between 0 and 0.8 above yHeight and
		// pitches in step with the bob. When well above yHeight it follows a ballistic arc with
		// gravity 30. Otherwise it eases back down.
		if (yI < 2f && y < 2.3f){
			float height = 0.4f + 0.4f * Mathf.Sin(hoverCounter);
			float diff = (y - yHeight) - height;
			
			y = Mathf.Lerp(y, yHeight + height, t*8f);
			
			xEuler = Mathf.LerpAngle(xEuler, Mathf.Sin(hoverCounter-Mathf.PI*0.5f) * 20, t*15f);
		}
		else if (y > yHeight + 1f){
			y += yI * t;
			yI -= 30f*t;
		}
		else{
			y = Mathf.Lerp(y, yHeight, t*3f);
		}
	}

	
	protected override void RunMovement() {
		// Add all the influence to positionToBe then move
		
		xIT = xI * t * speedM;
		zIT = zI * t * speedM;
		// On the frame the map is first fetched, swarm motion and the air constraint are skipped,
		// but xIT and zIT from xI and zI are still applied.
		if (map != null) {
			map.CalculateSwarmMotion(ref xSwarmMotion, ref zSwarmMotion, x, z, radius);
			xIT += xSwarmMotion * movementSpeed * t * speedM;
			zIT += zSwarmMotion * movementSpeed * t * speedM;
			xSwarmMotion *= 1f-t*4f;
			zSwarmMotion *= 1f-t*4f;
			map.ConstrainVelocityToAir( ref xIT, ref zIT, x, z, radius );
		} else {
			map = SingletonLoader.GetMap();
		}
		x += xIT;
		z += zIT;

		
	}
	
	protected override void DeathEffects() {
	}
	
	protected override void Gib() {
		effectsController.MakeLineParticles( x, y, z, 1.7f, new Vector3(-xI*0.02f, 1f, -zI*0.02f),  6f, 0.25f, 0.7f, 24, new Color(0.5f, 0, 0.5f, 1f), new Vector3(0, -1.5f, 0) );
		effectsController.MakeSlimeParticles( x, y+0.4f, z, 0.4f, Vector3.up * 6.5f, 2f, 16, bloodColor);
		effectsController.MakeEnemyAttackEffect(x, 1, z, 0.5f, transform.eulerAngles.y, 0.4f+radius*0.7f, new Color(1, 0.7f, 0.2f), EffectType.BashRing );
		
		GibHolder holder = effectsController.FindInactiveGibHolder();
		if (holder != null){
			// Gibs are spawned only when a free holder exists. Deactivate runs either way.
			holder.Restart(gibs, transform.position, transform.localScale, transform.rotation, renderer.sharedMaterial, 1, xI * 0.2f, zI * 0.2f, 200 );
		}
		
		Deactivate();
	}
	
	protected override void RunDying() {
		// Stop moving
		xI *= (1f - t*8f);
		zI *= (1f - t*8f);
		
		// The growth rate rises with deathM itself; from 1 with t = 0.1, deathM becomes 1.11. It
		// stretches only the Y scale.
		deathM += t * (1 + deathM*0.1f);
		transform.localScale = new Vector3(xScale, yScale * deathM, zScale);
		
		fadeSpeed = 1;
		
		if (alpha <= 0 ){
			Deactivate();
		}
	}
	
	protected override void RunFalling() {
		actionType = ActionType.Idle;
		actionCounter = 0.4f;
		yI = 0;
		invulnerable = false;
	}
	
	protected override void RunBirthing() {
		y = yHeight;
		alpha = 0;
		
		targetUnit = hero;
		xDiff = targetUnit.x - x;
		zDiff = targetUnit.z - z;
		xTarget = targetUnit.x;
		zTarget = targetUnit.z;
		// Snaps the heading straight at the hero and starts at full movementSpeed along it,
		// instead of blending as CalculateVelocity does.
		yEuler = targetAngle = (Math.GetAngle(-xDiff, zDiff ) / Mathf.PI) * 180 - 90;
		Vector2 temp = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, movementSpeed);
		xI = temp.x;
		zI = temp.y;
		actionType = ActionType.Moving;
		
	}
	
	public override void Retreat(){
		CancelProjectile();
		
		base.Retreat();
	}
	
	public override void Panic(){
		CancelProjectile();
		
		base.Panic();
	}
	
	public override void Bezerk( Unit unit){
		CancelProjectile();
		
		base.Bezerk( unit );
	}
	public override void Bezerk( Unit unit, float time){
		CancelProjectile();
		
		base.Bezerk( unit, time );
	}
	
	protected override void RunMovementSlow(){
		RunMovement();
	}
	
	protected override void RunMovementIgnoreOthers(){
		RunMovement();
	}
		
	protected override void Hurt(float stun, int damage) {
		// The base hurt runs first, and any charging beam is then cancelled, so a hit interrupts
		// the attack.
		base.Hurt (stun, damage);
		
		CancelProjectile();
		
	}
	
	/// <summary>
	/// Cancels the projectile, unparents it and drops the reference. Calling it again with no
	/// projectile does nothing.
	/// </summary>
	protected virtual void CancelProjectile(){
		if (projectile != null) {
			projectile.Cancel();
			projectile.transform.parent = null;
			projectile = null;
		}
	}
	
	protected virtual void LateUpdate(){
		if (projectile != null) {
			// Keeps a held projectile's yaw matched to yEuler after movement, with pitch and roll
			// zeroed.
			projectile.transform.eulerAngles = new Vector3(0, yEuler, 0);
		}
	}
	
	public override void Bounce () {
		// Do nothing
	}
	
	protected override void PlayDeathSound() {
		PlaySoundImportant( SoundType.Death, 0.7f );
	}
	
	public override bool Death() {
		CancelProjectile();
		return base.Death();
	}
		
	protected override void Attack() {
		
		if ( UnityEngine.Random.value < attackSoundChance ) {
			PlaySound( SoundType.Attack, 0.3f );
		}
		
		actionType = ActionType.Attacking;
		
		actionCounter = attackTime;
		// attackAngle is fixed when the attack starts. AnimateAngle turns toward it while
		// actionCounter is positive.
		attackAngle = (Math.GetAngle(-xDiff, zDiff ) / Mathf.PI) * 180 - 90;
		
		Vector3 projectileLocation = transform.TransformPoint( 0f, 0.17f, 0.75f );
		if ( projectile != null ) {
			// Any existing beam is cancelled before a new one is spawned, so this minion holds at
			// most one projectile reference.
			CancelProjectile();
		}
		projectile = projectileController.SpawnProjectile( ProjectileType.MinionProjectile, projectileInfo, beamDamageObject , transform, projectileLocation, yEuler, false, 0.2f );
		if ( projectile != null ) {
			projectile.transform.localScale = Vector3.one;
		}
		
	}
	
	protected override void RunAttack() {
		
		// While actionCounter is positive, the minion slows and charges. The frame it crosses
		// zero, AnimateAttack and ExecuteAttack each run once. After that, only the cooldown runs
		// until AnimateAttackCoolDown switches back to Moving.
		if (actionCounter > 0){
		
			xI *= (1f - t*8f);
			zI *= (1f - t*8f);
			actionCounter -= t * speedM;
			if (actionCounter <= 0){
				counter = 0.2f;
				AnimateAttack();
				ExecuteAttack();
			} else {
				// Play Anticipation Animation
				AnimateAttackAnticipation();
			}
			
			RunMovementSlow();
		} else {
			
			counter -= t;
			if (counter < 0f) {
				counter = 0f;
			}
			
			AnimateAttackCoolDown();
			xI *= (1f - t*3f);
			zI *= (1f - t*3f);
			RunMovementSlow();
		}
	}
	
	protected override void AnimateAttackAnticipation(){
		// m falls from 1 to 0 over attackTime. Charge is (1 - m) * projectileMaxCharge, so halfway
		// through with the default 0.3 it is 0.15, and the body pitches toward -45 degrees.
		m = actionCounter / attackTime;
		xEuler = Mathf.LerpAngle(xEuler, -45 * (1 - m), t * 15f);
		xEulerI = 0;
		y = Mathf.Lerp(y, yHeight, t*6);
		if ( projectile != null ) {
			projectile.SetCharge( (1 - m) * projectileMaxCharge );
		}
	}
	
	protected override void AnimateAttack() {
		xEulerI = 700;
		// Sets xI and zI to a vector of length 1.8 opposite the heading, a recoil that the
		// cooldown damping then reduces.
		Vector2 temp = Math.Point2OnCircle(yEuler / 180 * Mathf.PI, -1.8f);
		xI = temp.x;
		zI = temp.y;
		attackCoolDown = 0.33f;
		hitHeroAlready = false;
		yI = 0;
		
	}
	
	protected override void AnimateAttackCoolDown() {
		transform.localScale = new Vector3(Mathf.Lerp(transform.localScale.x, xScale, t), Mathf.Lerp(transform.localScale.y, yScale, t), Mathf.Lerp(transform.localScale.z, zScale * 1.3f, t*5));
		xEulerI = Mathf.Lerp(xEulerI, 0, t*10);
		xEuler += xEulerI * t;
		xEuler = Mathf.Lerp(xEuler, 0, t*10);
		xI *= 1-t;
		zI *= 1-t;
		y = Mathf.Lerp(y, yHeight + 0.3f, t*4);
		hoverCounter = 0;
		attackCoolDown -= t;
		
		
		// When the cooldown ends, the projectile is unparented and forgotten without being
		// cancelled, and attackDelayCounter is refilled, so the next Attack waits a full
		// attackDelay.
		if (attackCoolDown <= 0 ){
			actionType = ActionType.Moving;
			actionCounter = 0.5f;
			attackFollowThrough = 1f;
			attackDelayCounter = attackDelay;
			if ( projectile != null ) {
				projectile.transform.parent = null;
				projectile = null;
			} 
		}
	}
	
	protected override void ExecuteAttack() {
		
		if ( projectile != null ) {
			
			// invulnerable is true only for the span of Release and DealDamage. Afterwards the
			// projectile is parented to this transform until the cooldown releases it.
			invulnerable = true;
			projectile.Release(yEuler);
			if ( bezerk ) {
				projectile.MakeHitEnemy( targetUnit );
			}
			projectile.DealDamage();
			invulnerable = false;
			
			projectile.transform.parent = transform;
			
		}
	}
	
	protected override void Update () {
		base.Update();
		// Counts down every frame in all states, so time spent moving counts toward the next
		// attack.
		attackDelayCounter -= t;
	}

}
