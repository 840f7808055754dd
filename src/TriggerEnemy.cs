/*
 * Holds a grid cell, a spawn pool and an optional set piece, and when a Director activates it,
 * spawns either a swarm or a single enemy at that cell.
 */
using UnityEngine;



public class TriggerEnemy : Trigger{
	
	public Point startPoint;
	public LevelSetpiece setPiece;
	public int enemiesCount;
	
	public EnemySpawnType enemyType = EnemySpawnType.Pool1;
	
	public TriggerEnemy(int r, int c, LevelSetpiece setPiece1, EnemySpawnType spawnPool){	
		setPiece = setPiece1;
		row = r;
		collumn = c;
		startPoint = new Point(r, c);
		enemyType = spawnPool;
	}
	
	public TriggerEnemy(int r, int c, LevelSetpiece setPiece1, EnemySpawnType spawnPool, int enemiesC){	
		setPiece = setPiece1;
		row = r;
		collumn = c;
		startPoint = new Point(r, c);
		enemyType = spawnPool;
		
		enemiesCount = enemiesC;
	}
	
	public TriggerEnemy(Enemy enemy) {
		
		row = (int)enemy.x;
		collumn = (int)enemy.z;
		startPoint = enemy.startPoint;
		enemyType = enemy.enemySpawnType;
	}
	
	
	public override bool Activate(Director director) {
		// A swarm is tried only when a set piece is assigned; otherwise, or if that fails, a
		// single enemy is tried. The Enemy constructor leaves setPiece unset, so it always takes
		// the single-enemy path.
		if(setPiece != null && director.SpawnSwarm(enemyType, new Point(row, collumn), startPoint, setPiece, enemiesCount)){	
			return true;
		}
		else if(director.SpawnEnemy(enemyType, new Point(row, collumn), startPoint)){
			return true;
		}
		return false;

	}
	
}
