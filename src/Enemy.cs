/*
 * Models every enemy and hazard entity (snakes, spiders, worms, spike traps, fireballs, blades and
 * pushable boulders) and advances it once per frame through Move. Move skips most types that are
 * too far from the camera, applies Velocity, then hands control to one per-type routine chosen by
 * AIType. Those routines read and write game-wide state held on DungeonBanditGame: the player,
 * level tiles and gates, the camera, sound effects and the shared random generator. Worm segments
 * form a chain through NextEnemy; the head keeps a 64-entry position and direction history that
 * each body segment samples. SetTexture must run before Draw, RelinkWormHead or MoveFireball,
 * because it is what creates Sprite.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;

namespace DungeonBandit
{
    public class Enemy
    {
        // enemy movement constant
        public const int MOVEDISTANCE = 1000;

        public bool CanHitBullets = false;
        /// <summary>
        /// Only enemies with this set freeze while DungeonBanditGame.PauseEnemiesTime is positive.
        /// </summary>
        public bool CanPause;
        /// <summary>
        /// Set by MoveBoulder while either velocity component exceeds 0.5. CheckForBoulders reads
        /// it to decide whether a boulder kills an enemy or only turns it.
        /// </summary>
        public bool IsMoving = false;

        /// <summary>
        /// The AI routines set this to -1 when the enemy touches the player or a moving boulder.
        /// </summary>
        public float Life;
        public float Power;
        /// <summary>
        /// Countdown in tick units before a standard enemy picks a new direction. Setting it below
        /// zero, as CheckForBoulders does, forces a new choice on the next update.
        /// </summary>
        public float ChangeDirectionTime = 0.0f;
        /// <summary>
        /// Tile index into the texture atlas, read row by row in Draw. Live enemies use low frames,
        /// and the dying sequence uses frames 5 to 9.
        /// </summary>
        public int Animation = 0;
        /// <summary>
        /// Accumulates ticks multiplied by 1200 (by 2400 for spike traps), and is divided by 100 to
        /// give the frame, so each frame lasts 100 units.
        /// </summary>
        public float AnimationTime = 0;
        public bool Alive;
        /// <summary>
        /// Serves two purposes: in the dead state it counts up and drives the fade, and in
        /// MoveBlade it counts down the cooldown between hits.
        /// </summary>
        public float DeadTime = 0;

        /// <summary>
        /// A latch that stops blades and spike traps from hurting the player on every frame of a
        /// single contact.
        /// </summary>
        public bool HitPlayer = false;
        /// <summary>
        /// Fade value for a dead enemy, 1 minus DeadTime, never below 0.
        /// </summary>
        public float alpha;

        /// <summary>
        /// Units depend on AIType. Most types are moved by Velocity times ticks, while worm heads
        /// and boulders add Velocity directly once per update.
        /// </summary>
        public Vector2 Velocity;

        public int EnemyType = 0;
        /// <summary>
        /// Spike trap phase, from 0 to 3: waiting, rising, extended, retracting.
        /// </summary>
        public int CurrentState = 0;

        /// <summary>
        /// Half-size used by the CheckDown, CheckUp, CheckRight and CheckLeft clamps, so the
        /// entity's edge, rather than its centre, stops short of a tile.
        /// </summary>
        public int Radius = 0;
        public DungeonBanditGame.AITypes AIType;
        /// <summary>
        /// Cooldown consumed and reloaded by FireAtYou.
        /// </summary>
        public float FireDelay = 0;
        public bool CreatePickup = false;

        /// <summary>
        /// A body segment's position in the chain, with 0 for the head and 1, 2 and so on behind
        /// it. The head's history is sampled at WormSegment * 4, so that index must stay below 64,
        /// which means segment 15 at most.
        /// </summary>
        public int WormSegment = 0;
        /// <summary>
        /// The head's trail. Index 0 is the newest entry, and every update shifts the whole array
        /// back by one slot.
        /// </summary>
        public Vector2[] WormPosition = new Vector2[64];
        /// <summary>
        /// Direction codes stored in parallel with WormPosition: 0 is -X at rotation 270, 1 is +X
        /// at 90, 2 is -Y at 0, and 3 is +Y at 180.
        /// </summary>
        public int[] WormDirection = new int[64];

        public int DieSound = 0;

        public int TimesNotVisible = 0;
        public int tempid = 0;
        /// <summary>
        /// The next segment toward the worm's tail, or null for the last one.
        /// </summary>
        public Enemy NextEnemy = null;

        /// <summary>
        /// For a body segment, the head whose history it copies. It is null on the head itself.
        /// </summary>
        public Enemy HeadEnemy = null;

        public SampleSprite Sprite;
        /// <summary>
        /// Multiplies the tile size in Draw. SetTexture resets it to 1.
        /// </summary>
        public float Scale;

        public Vector2 Position;
        /// <summary>
        /// Degrees. The grid-moving AIs snap it to 0, 90, 180 or 270, and blades spin it freely.
        /// </summary>
        public float Rotation;
        /// <summary>
        /// Index into DungeonBanditGame.Textures, which both Draw and ChangeTexture read.
        /// </summary>
        public int Texture = 0;

        /// <summary>
        /// When set, this is moved to Position at the end of every live update.
        /// </summary>
        public GameLight Light = null;

        //enemy sprite 
        public void SetTexture(int texnum)
        {
            Texture = texnum; // save the texture number
            Texture2D texture = DungeonBanditGame.Textures[Texture].Texture; // get the texture pointer
            // A new sprite replaces any previous one, so tint, alpha and additive mode all return
            // to opaque white with normal blending.
            Sprite = new SampleSprite(texture, Position.X, Position.Y);

            Sprite.Additive = false;
            Sprite.r = 1.0f;
            Sprite.g = 1.0f;
            Sprite.b = 1.0f;
            Sprite.a = 1.0f;
            Scale = 1.0f;
        }

        // standard enemy draw function
        public void Draw()
        {
            // Screen position is the world position minus the camera.
            Vector2 position = new Vector2(0, 0);
            position.X = Position.X - DungeonBanditGame.CameraPosition.X;
            position.Y = Position.Y - DungeonBanditGame.CameraPosition.Y;

            // get the texture pointer
            GameTexture texture = DungeonBanditGame.Textures[Texture];
            
            Sprite.PositionX = position.X;
            Sprite.PositionY = position.Y;
            // The quad vertices below are built around the origin, from -w to w, so the sprite's
            // centre is left at 0.
            Sprite.CenterX = 0;
            Sprite.CenterY = 0;
            // Alpha is forced to fully opaque on every draw.
            Sprite.a = 1.0f;
            Sprite.Degree = Rotation;
            Sprite.ScaleX = 1.0f;
            Sprite.ScaleY = 1.0f;
            Sprite.Enemy = true;

            // calculate the texture coords
            Rectangle rect = new Rectangle();
            // Half the on-screen width: tile width times tilescale times Scale, halved and
            // truncated to an integer. For example, a 32-wide tile with tilescale 2 and Scale 1
            // gives 32, which makes a quad 64 across.
            float w = (int)(((texture.tilewidth * texture.tilescale) * Scale) * 0.5f);
            float h = (int)(((texture.tileheight * texture.tilescale) * Scale) * 0.5f);

            float x1 = -w;
            float y1 = -h;
            float x2 = w;
            float y2 = h;

            // Maps the frame number to an atlas cell. With numTilesX 4, Animation 6 selects column
            // 2 of row 1.
            int tilex = Animation % texture.numTilesX;
            int tiley = Animation / texture.numTilesX;
            rect.X = texture.tileW * tilex;
            rect.Y = texture.tileH * tiley;
            // Width and Height hold the right and bottom edges (X plus tileW), not sizes, because
            // they are written directly as texture corners.
            rect.Width = rect.X + texture.tileW;
            rect.Height = rect.Y + texture.tileH;

            // Stream 0 holds the four quad corners in the order (x1,y1), (x2,y1), (x2,y2),
            // (x1,y2).
            Sprite.vertices.SetVertices(0, new float[] {
				x1,y1,0, x2,y1,0, x2,y2,0, x1,y2,0
			});

            // Stream 1 holds the texture coordinates for the same corner order, cut from the atlas
            // cell computed above.
            Sprite.vertices.SetVertices(1, new float[] {
				rect.X,rect.Y, rect.Width,rect.Y, rect.Width,rect.Height, rect.X,rect.Height
			});
            SampleDraw.DrawSprite(Sprite);
        }

        /// <summary>
        /// Turns this body segment into the head of the segments behind it. It takes over the old
        /// head's trail from this segment's sample point, renumbers the following segments,
        /// switches its AI and texture, snaps to a tile centre and reverses. HeadEnemy must still
        /// point to the old head on entry, and Sprite must already exist.
        /// </summary>
        public void RelinkWormHead()
        {
            // update positions from worm head.
            int count = 0;
            // Copies old head entries WormSegment*4 through 63 into the start of this array. For
            // example, segment 2 copies old entries 8 to 63 into slots 0 to 55, and slots 56 to 63
            // keep their previous contents.
            for(int i = WormSegment * 4; i < 64; i ++) {
                WormDirection[count] = HeadEnemy.WormDirection[i];
                WormPosition[count] = HeadEnemy.WormPosition[i];
                count++;
            }

            // update next pointers
            count = 0;
            // This segment becomes number 0, and numbering continues from 1 for the first segment
            // behind it.
            WormSegment = count;
            count++;

            // Each following segment now samples this enemy's history, at offsets 4, 8 and so on.
            Enemy e = NextEnemy;
            while(e != null) {
                e.HeadEnemy = this;
                e.WormSegment = count;
                count ++;
                e = e.NextEnemy;
            }

            // update ai and graphic
            AIType = DungeonBanditGame.AITypes.kAI_WormHead;
            Texture = 59;
            Sprite.ChangeTexture(DungeonBanditGame.Textures[Texture].Texture);
            // Cleared only after the copy above, because from now on this enemy reads its own
            // history.
            HeadEnemy = null;

            // Snaps to the centre of the current tile. For instance, with a tile size of 40, X 95
            // falls in tile 2 and becomes 80 + 20 = 100.
            Position.X = ((int)(Position.X / DungeonBanditGame.TILESIZE) * DungeonBanditGame.TILESIZE) + (DungeonBanditGame.TILESIZE / 2);
            Position.Y = ((int)(Position.Y / DungeonBanditGame.TILESIZE) * DungeonBanditGame.TILESIZE) + (DungeonBanditGame.TILESIZE / 2);

            // flip direction
            Velocity.X = Velocity.X * -1;
            Velocity.Y = Velocity.Y * -1;
        }

        /// <summary>
        /// A blade hurts the player on contact, then waits one unit of ticks before it can hurt
        /// again. It bounces off solid tiles by reversing along its axis, and it spins constantly.
        /// </summary>
        private void MoveBlade(float ticks)
        {
            // see if we ran into the player
            if (IntersectsWithPlayer(ref DungeonBanditGame.MyPlayer) && !HitPlayer)
            {
                DungeonBanditGame.MyPlayer.Hurt();
                HitPlayer = true;
                // DeadTime is reused here as the hit cooldown and counted down in the branch
                // below.
                DeadTime = 1.0f;
            }
            else
            {
                if (HitPlayer)
                {
                    DeadTime -= ticks;
                    if (DeadTime < 0)
                        HitPlayer = false;
                }

                // Only the tile under the blade's centre is tested.
                byte t = DungeonBanditGame.Level.GetTile((int)(Position.X / DungeonBanditGame.TILESIZE),
                    (int)(Position.Y / DungeonBanditGame.TILESIZE));
                if (DungeonBanditGame.Level.GetSolidEnemy(t, Velocity))
                {
                    if (t != 32 && t != 33 && t != 35)   // hack to get enemy to pass through gates
                    {
                        // Move has already added Velocity * ticks this frame, so subtracting it
                        // returns the blade to where it was before entering the solid tile.
                        Position.X -= Velocity.X * ticks;
                        Position.Y -= Velocity.Y * ticks;
						
						// Only axis-aligned motion is reversed. A blade moving diagonally is
						// stepped back but keeps its velocity.
						if(Velocity.X == 0)
						{
							Velocity.Y = -Velocity.Y;
						}
						else if(Velocity.Y == 0)
						{
							Velocity.X = -Velocity.X;
						}
                    }
                }

                // Spins 500 degrees per unit of ticks, in the negative direction.
                Rotation += -500.0f * ticks;
            }
        }
        // spikes retract and pop in a preset interval
        private void MoveSpikeTrap(float ticks)
        {
            // Phase 0 waits 3000 units. At 2400 units per unit of ticks, that is 1.25 units of
            // ticks, or 75 frames at ticks = 1/60.
            if(CurrentState == 0)
            {
                AnimationTime += ticks * 1200 * 2;
                Animation = 0;
				
                if (AnimationTime > 3000)
                {
                    AnimationTime = 0;
                    CurrentState = 1;
					
					DungeonBanditGame.StartEffect(34);
                }
            }
            // This is a plain if, not else-if, so the frame that leaves phase 0 also runs its
            // first phase-1 step.
            if (CurrentState == 1)
            {
                AnimationTime += ticks * 1200 * 2;
                // Frames 0 to 4 play as the spikes rise. A value just over 500 computes 5, but the
                // branch below immediately sets it back to 4.
                Animation = (int)(AnimationTime / 100);
                if (AnimationTime > 500)
                {
                    AnimationTime = 0;
                    CurrentState = 2;
                    Animation = 4;
                }
            }
            else if (CurrentState == 2)
            {
                // The spikes hold fully raised (frame 4) for 2000 units.
                Animation = 4; 
                AnimationTime += ticks * 1200 * 2;
                if (AnimationTime > 2000)
                {
                    AnimationTime = 0;
                    CurrentState = 3;
                }
            }
            else if (CurrentState == 3)
            {
                AnimationTime += ticks * 1200 * 2;
                // Counts frames back down: AnimationTime 0 gives 4, 150 gives 2, and 400 gives 0.
                Animation = (int)((400 - AnimationTime) / 100);
                if (AnimationTime > 400)
                {
                    AnimationTime = 0;
                    Animation = 0;
                    CurrentState = 0;
                    // HitPlayer clears only at the end of a full cycle, so the trap hurts the
                    // player at most once per cycle.
                    HitPlayer = false;
                }
            }
            // check for collisions
            if (CurrentState > 0)
                if (IntersectsWithPlayer(ref DungeonBanditGame.MyPlayer) && !HitPlayer)
                {
                    DungeonBanditGame.MyPlayer.Hurt();
                    DungeonBanditGame.CreateSplatter(DungeonBanditGame.MyPlayer.Position);
                    HitPlayer = true;
                }
        }

        // check for collisions with player
        private bool IntersectsWithPlayerBoulder(ref Player player)
        {
            Vector2 t = new Vector2(0, 0);
            t.X = Math.Abs(Position.X - player.Position.X);
            if (t.X > 30)
                return false;
            t.Y = Math.Abs(Position.Y - player.Position.Y);
            if (t.Y > 30)
                return false;
            return true;
        }

        // boulders just slide until they hit something
        private void MoveBoulder(float ticks)
        {
            // move the boulder if you run into it
            if (IntersectsWithPlayerBoulder(ref DungeonBanditGame.MyPlayer))
            {
                // This is displacement per frame, not scaled by ticks, to match the unscaled
                // Position update below.
                float dx = (DungeonBanditGame.MyPlayer.Position.X - DungeonBanditGame.MyPlayer.PreviousPosition.X) / 1.0f;
                float dy = (DungeonBanditGame.MyPlayer.Position.Y - DungeonBanditGame.MyPlayer.PreviousPosition.Y) / 1.0f;
                Velocity.X = dx;
                Velocity.Y = dy;
                DungeonBanditGame.MyPlayer.Position.X = DungeonBanditGame.MyPlayer.PreviousPosition.X;
                DungeonBanditGame.MyPlayer.Position.Y = DungeonBanditGame.MyPlayer.PreviousPosition.Y;
            }

            // Each clamp can shorten only the component heading toward the neighbouring tile, so
            // the boulder stops flush instead of overlapping it.
            if (Velocity.X > 0)
                CheckRight();
            if (Velocity.X < 0)
                CheckLeft();
            if (Velocity.Y > 0)
                CheckDown();
            if (Velocity.Y < 0)
                CheckUp();

            // Counts as moving while either component exceeds 0.5. With 0.9 damping, a push of 5
            // drops below 0.5 after 22 updates.
            if (Velocity.X < -0.5f || Velocity.Y < -0.5f || Velocity.X > 0.5f || Velocity.Y > 0.5f)
            {
                DungeonBanditGame.BoulderIsSliding = true;

                // The looping sound effect is started only once, guarded by the game-wide Sliding
                // flag.
                if (!DungeonBanditGame.Sliding)
                {
                    DungeonBanditGame.StartEffect(21);
                    DungeonBanditGame.soundPlayer[21].Loop = true;
                    DungeonBanditGame.Sliding = true;
                }
                IsMoving = true;
            }
            else
                IsMoving = false;

            if (IsMoving)
            {
                // The boulder's texture number decides which puzzle gate it controls: 50 controls
                // gate 3, 51 controls gate 4, and 52 controls gate 5.
                if (Texture == 50)
                    CheckPuzzleBlock1();
                if (Texture == 51)
                    CheckPuzzleBlock2();
                if (Texture == 52)
                    CheckPuzzleBlock3();
                
            }
                
            // Boulders are moved only here. Move deliberately skips them, so this step always
            // follows the clamps above.
            Position.X += Velocity.X;
            Position.Y += Velocity.Y;

            // decrease speed 
            Velocity.X *= 0.9f;
            Velocity.Y *= 0.9f;
        }

        /// <summary>
        /// Move has already added Velocity to Position for this update. When the head touches the
        /// player, it hurts the player and sets Life to -1, and the body is not advanced that
        /// frame. Otherwise it turns at solid tiles, records the heading and position in its
        /// history, and drives every body segment.
        /// </summary>
        private void MoveWormHead(float ticks, bool Paused)
        {
            byte t;
            int direction = 0;

            // see if we ran into the player, if so then he's dead
            if (IntersectsWithPlayer(ref DungeonBanditGame.MyPlayer))
            {
                DungeonBanditGame.MyPlayer.Hurt();
                HitPlayer = true;
                Life = -1;
            }
            else
            {
                CheckForBoulders();
      
                if(!Paused)
                {
                    bool hit = false;

                    t = DungeonBanditGame.Level.GetTile((int)(Position.X / DungeonBanditGame.TILESIZE),
                                                        (int)(Position.Y / DungeonBanditGame.TILESIZE));
                    // On a solid tile the head steps back and re-centres on its tile, so every
                    // turn happens on the tile grid.
                    if (DungeonBanditGame.Level.GetSolidEnemy(t, Velocity))
                    {
                        Position.X -= Velocity.X;
                        Position.Y -= Velocity.Y;
                        Position.X = ((int)(Position.X / DungeonBanditGame.TILESIZE) * DungeonBanditGame.TILESIZE) + (DungeonBanditGame.TILESIZE / 2);
                        Position.Y = ((int)(Position.Y / DungeonBanditGame.TILESIZE) * DungeonBanditGame.TILESIZE) + (DungeonBanditGame.TILESIZE / 2);
                        hit = true;
                    }

                    // determine head position based on curent orientation
                    if (hit)
                    {
                        // On a hit the head always turns the same way: -Y becomes +X, +X becomes
                        // +Y, +Y becomes -X, and -X becomes -Y. The direction code stored is the
                        // new heading.
                        if (Velocity.X == 0)
                        {
                            if (Velocity.Y < 0)
                                direction = 1;
                            else
                                direction = 0;
                        }
                        else
                        {
                            if (Velocity.X < 0)
                                direction = 2;
                            else
                                direction = 3;
                        }
                        switch (direction)
                        {
                            case 0:
                                Velocity.X = -10.0f;
                                Velocity.Y = 0;
                                Rotation = 270;
                                break;

                            case 1:
                                Velocity.X = 10.0f;
                                Velocity.Y = 0;
                                Rotation = 90;
                                break;

                            case 2:
                                Velocity.X = 0;
                                Velocity.Y = -10.0f;
                                Rotation = 0;
                                break;

                            case 3:
                                Velocity.X = 0;
                                Velocity.Y = 10.0f;
                                Rotation = 180;
                                break;
                        }
                    }
                    else
                    {
                        // Without a hit, the code only records the current heading. A zero
                        // velocity counts as code 3.
                        if (Velocity.X == 0)
                        {
                            if (Velocity.Y < 0)
                                direction = 2;
                            else
                                direction = 3;
                        }
                        else
                        {
                            if (Velocity.X < 0)
                                direction = 0;
                            else
                                direction = 1;
                        }
                    }
                }

                // While paused, direction stays 0, so the history records code 0 at the unchanged
                // position.
                Animation = 0;

                // update the whole body, 
                for (int i = 63; i > 0; i--)
                {
                    WormDirection[i] = WormDirection[i - 1];
                    WormPosition[i] = WormPosition[i - 1];
                }
                WormDirection[0] = direction;
                WormPosition[0] = Position;

                // Bodies are driven here, right after the history shift, so they always sample
                // this update's trail.
                Enemy e = NextEnemy;

                while(e != null)
                {
                    e.MoveWormBody(ticks, Paused);
                    e = e.NextEnemy;
                }
            }
        }

        /// <summary>
        /// Places this segment where the head was WormSegment * 4 updates ago and copies the
        /// heading recorded there. HeadEnemy must be non-null.
        /// </summary>
        private void MoveWormBody(float ticks, bool Paused)
        {
            // update our position/rotation from the head
            Enemy e = HeadEnemy;

            Position = e.WormPosition[WormSegment * 4];

            switch(e.WormDirection[WormSegment * 4])
            {
                case 0:
                    Velocity.X = -10.0f;
                    Velocity.Y = 0;
                    Rotation = 270;
                    break;

                case 1:
                    Velocity.X = 10.0f;
                    Velocity.Y = 0;
                    Rotation = 90;
                    break;

                case 2:
                    Velocity.X = 0;
                    Velocity.Y = -10.0f;
                    Rotation = 0;
                    break;

                case 3:
                    Velocity.X = 0;
                    Velocity.Y = 10.0f;
                    Rotation = 180;
                    break;
                // Any code outside 0 to 3 leaves the segment with no velocity and an unchanged
                // Rotation.
                default:
                    Velocity.X = 0;
                    Velocity.Y = 0;
                    break;
            }
        }

        // standard AI just moves in a random direction
        private void MoveStandardEnemy(float ticks, bool Paused)
        {
            byte t;

            // see if we ran into the player, if so then he's dead
            if (IntersectsWithPlayer(ref DungeonBanditGame.MyPlayer))
            {
                DungeonBanditGame.MyPlayer.Hurt();
                HitPlayer = true;
                Life = -1;
            } 
            else
            {
                CheckForBoulders();

                if(!Paused)
                {
                    ChangeDirectionTime -= ticks;

                    bool hit = false;

                    if (ChangeDirectionTime < 0)
                    {
                        ChangeDirectionTime = 0.5f;
                        hit = true;
                    }

                    // The position is cast to int before dividing, which gives the tile index. The
                    // offsets are the pixel position within that tile, and GetSolid needs them.
                    int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
                    int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;

                    int xoffset = (int)Position.X - (xtile * DungeonBanditGame.TILESIZE);
                    int yoffset = (int)Position.Y - (ytile * DungeonBanditGame.TILESIZE);

                    t = DungeonBanditGame.Level.GetTile(xtile, ytile);

                    if (DungeonBanditGame.Level.GetSolid(t, Velocity, xoffset, yoffset))
                    {
                        // Undoes the Velocity * ticks step that Move applied this frame.
                        Position.X -= Velocity.X * ticks;
                        Position.Y -= Velocity.Y * ticks;
                        ChangeDirectionTime = 0.5f;
                        hit = true;
                    }

                    if (hit)
                    {
                        int r;
                        // we track down our target 
                        int percent = 50 - (DungeonBanditGame.MyPlayer.LevelVariations[DungeonBanditGame.CurrentLevel] * 5);

                        // go in a random direction
                        if (DungeonBanditGame.randNum.Next(100) < percent)
                            r = DungeonBanditGame.randNum.Next(4);
                        else
                        {
                            float dx = (Position.X - DungeonBanditGame.MyPlayer.Position.X);
                            float dy = (Position.Y - DungeonBanditGame.MyPlayer.Position.Y);

                            // check the x difference first
                            if (Math.Abs(dx) > Math.Abs(dy))
                            {
                                if (dx < 0)
                                    r = 1;
                                else
                                    r = 0;
                            }
                            else
                            {
                                if (dy < 0)
                                    r = 3;
                                else
                                    r = 2;
                            }
                        }
                        switch (r)
                        {
                            case 0:
                                Velocity.X = -DungeonBanditGame.EnemySpeed;
                                Velocity.Y = 0;
                                Rotation = 270;
                                break;

                            case 1:
                                Velocity.X = DungeonBanditGame.EnemySpeed;
                                Velocity.Y = 0;
                                Rotation = 90;
                                break;

                            case 2:
                                Velocity.X = 0;
                                Velocity.Y = -DungeonBanditGame.EnemySpeed;
                                Rotation = 0;
                                break;

                            case 3:
                                Velocity.X = 0;
                                Velocity.Y = DungeonBanditGame.EnemySpeed;
                                Rotation = 180;
                                break;
                        }
                    }
                }   // end of if(!Paused)

                // Spiders cycle frames 0 to 3 over 400 units, and other enemies cycle frames 0 to
                // 4 over 500 units. The int cast drops the fractional part of the wrapped value.
                AnimationTime += ticks * 1200;
                if(AIType == DungeonBanditGame.AITypes.kAI_Spider)
                {
                    if (AnimationTime >= 400)
                        AnimationTime = (int)(AnimationTime % 400);
                }
                else
                {
                    if (AnimationTime >= 500)
                        AnimationTime = (int)(AnimationTime % 500);
                }

                Animation = (int)(AnimationTime / 100);
            }   
        }

        /// <summary>
        /// Checks every boulder in the game's boulder list. A moving boulder kills this enemy,
        /// while a stationary one makes the timer negative, which MoveStandardEnemy treats as a
        /// reason to pick a new direction.
        /// </summary>
        private void CheckForBoulders()
        {
            // check intersections with boulders
            LinkedListNode<Enemy> node = DungeonBanditGame.BoulderEnemies.EnemyList.First;
            while (node != null)
            {
                Enemy boulder = node.Value;
                if (IntersectsWithEnemyBoulder(ref boulder))
                {
                    if (boulder.IsMoving)
                    {
                        Life = -1;
                    }
                    else
                        ChangeDirectionTime = -1;
                }
                node = node.Next;

            }    // end boulders
        }

        // check for collisions with a boulder
        private bool IntersectsWithEnemyBoulder(ref Enemy boulder)
        {
            // Uses the same fixed half-size of 30 as IntersectsWithPlayerBoulder, and returns
            // early on the first axis that is too far apart.
            Vector2 t = new Vector2(0, 0);
            t.X = Math.Abs(Position.X - boulder.Position.X);
            if (t.X > 30)
                return false;
            t.Y = Math.Abs(Position.Y - boulder.Position.Y);
            if (t.Y > 30)
                return false;
            return true;
        }

        /// <summary>
        /// Limits downward velocity so the boulder's lower edge, Position.Y plus Radius, stops one
        /// unit before the top of the tile below. Only the tile directly under the centre column is
        /// checked.
        /// </summary>
        private void CheckDown()
        {
            byte t;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            ytile++;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);
            // These four tile values leave the velocity unclamped. Any other tile below limits the
            // move, whatever its type.
            if (t == 42 || t == 40 || t == 41 || t == 72)
                return;

            // With a tile size of 40, Y 50 and Radius 16, ytile is 2 and the limit is 80 - 50 - 16
            // - 1 = 13.
            float yLimit = (ytile * DungeonBanditGame.TILESIZE) - Position.Y - Radius;

            yLimit -= 1;  // you need to move at least 1 pixel to hit the wall

            // check to see if we've gone over our yLimit
            if (Velocity.Y > yLimit)
                Velocity.Y = yLimit;
        }

        // check to see if we've gone over the top
        private void CheckUp()
        {
            byte t;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            ytile--;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);
            if (t == 42 || t == 40 || t == 41 || t == 72)
                return;
            // Measured from the upper edge of the tile above. With a tile size of 40, Y 100 and
            // Radius 16, the limit is 100 - 40 - 16 - 41 = 3, so upward speed is capped at 3.
            float yLimit = Position.Y - (ytile * DungeonBanditGame.TILESIZE) - Radius;

            yLimit -= 41;  // you need to move at least 41 pixel to hit the wall

            // check to see if we've gone over our yLimit
            if (Velocity.Y < -yLimit)
                Velocity.Y = -yLimit;
        }

        // check to see if we've gone over the right wall
        private void CheckRight()
        {
            byte t;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            xtile++;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);
            if (t == 42 || t == 40 || t == 41 || t == 72)
                return;
            // The mirror of CheckDown on the X axis: the right edge stops one unit before the next
            // tile's left edge, unless that tile has one of the four exempt values.
            float xLimit = (xtile * DungeonBanditGame.TILESIZE) - Position.X - Radius;

            xLimit -= 1;  // you need to move at least 1 pixel to hit the wall

            // check to see if we've gone over our xLimit
            if (Velocity.X > xLimit)
                Velocity.X = xLimit;
        }

        // check to see if we've gone over the left wall
        private void CheckLeft()
        {

            byte t;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            xtile--;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);
            if (t == 42 || t == 40 || t == 41 || t == 72)
                return;
            // The mirror of CheckUp on the X axis, measured from the left edge of the tile to the
            // left, including the same extra 41.
            float xLimit = Position.X - (xtile * DungeonBanditGame.TILESIZE) - Radius;

            xLimit -= 41;  // you need to move at least 41 pixel to hit the wall

            // check to see if we've gone over our xLimit
            if (Velocity.X < -xLimit)
                Velocity.X = -xLimit;
        }

        /// <summary>
        /// Sets gate 3's tile to 103 while this block sits on tile 40, and to 102 otherwise. The
        /// write, and the sound effect with it, happen only when the value changes, so each switch
        /// plays once.
        /// </summary>
        private void CheckPuzzleBlock1()
        {
            byte t, t2;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);

            int xtile2 = (int)DungeonBanditGame.Level.Gates[3].X;
            int ytile2 = (int)DungeonBanditGame.Level.Gates[3].Y;
            t2 = DungeonBanditGame.Level.GetTile(xtile2, ytile2);
            bool update = false;
            if (t == 40)
            {
                if (t2 != 103)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[3].X, (int)DungeonBanditGame.Level.Gates[3].Y, 103);
                    update = true;
                }
            }
            else
            {
                if (t2 != 102)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[3].X, (int)DungeonBanditGame.Level.Gates[3].Y, 102);
                    update = true;
                }
            }

            if (update)
            {
                DungeonBanditGame.StartEffect(8);
            }
        }

        /// <summary>
        /// Same rule as CheckPuzzleBlock1, applied to gate 4: tile 41 under the block selects 105,
        /// and anything else selects 104.
        /// </summary>
        private void CheckPuzzleBlock2()
        {
            byte t, t2;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);

            int xtile2 = (int)DungeonBanditGame.Level.Gates[4].X;
            int ytile2 = (int)DungeonBanditGame.Level.Gates[4].Y;
            t2 = DungeonBanditGame.Level.GetTile(xtile2, ytile2);
            bool update = false;
            if (t == 41)
            {
                if (t2 != 105)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[4].X, (int)DungeonBanditGame.Level.Gates[4].Y, 105);
                    update = true;
                }
            }
            else
            {
                if (t2 != 104)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[4].X, (int)DungeonBanditGame.Level.Gates[4].Y, 104);
                    update = true;
                }
            }

            if (update)
            {
                DungeonBanditGame.StartEffect(8);
            }
        }

        /// <summary>
        /// Same rule applied to gate 5: tile 72 under the block selects 107, and anything else
        /// selects 106.
        /// </summary>
        private void CheckPuzzleBlock3()
        {
            byte t, t2;
            int xtile = (int)Position.X / DungeonBanditGame.TILESIZE;
            int ytile = (int)Position.Y / DungeonBanditGame.TILESIZE;
            t = DungeonBanditGame.Level.GetTile(xtile, ytile);

            int xtile2 = (int)DungeonBanditGame.Level.Gates[5].X;
            int ytile2 = (int)DungeonBanditGame.Level.Gates[5].Y;
            t2 = DungeonBanditGame.Level.GetTile(xtile2, ytile2);
            bool update = false;
            if (t == 72)
            {
                if (t2 != 107)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[5].X, (int)DungeonBanditGame.Level.Gates[5].Y, 107);
                    update = true;
                }
            }
            else
            {
                if (t2 != 106)
                {
                    DungeonBanditGame.Level.SetTile((int)DungeonBanditGame.Level.Gates[5].X, (int)DungeonBanditGame.Level.Gates[5].Y, 106);
                    update = true;
                }
            }

            if (update)
            {
                DungeonBanditGame.StartEffect(8);
            }
        }

        // fireballs just move constantly until they hit something then they bounce off it
        private void MoveFireball(float ticks)
        {
            // A fireball that touches the player hurts it, sets Life to -1, and does not move or
            // bounce that frame.
            if (IntersectsWithPlayer(ref DungeonBanditGame.MyPlayer))
            {
                DungeonBanditGame.MyPlayer.Hurt();
                HitPlayer = true;
                Life = -1;
            }
            else
            {
                byte t;
                t = DungeonBanditGame.Level.GetTile((int)(Position.X / DungeonBanditGame.TILESIZE),
                    (int)(Position.Y / DungeonBanditGame.TILESIZE));
                if (DungeonBanditGame.Level.GetSolidEnemy(t, Velocity))
                {
                    if (t != 32 && t != 33 && t != 35)   // hack to get enemy to pass through gates
                    {
                        // Undoes the Velocity * ticks step from Move before reversing.
                        Position.X -= Velocity.X * ticks;
                        Position.Y -= Velocity.Y * ticks;

                        Texture2D texture;

                        // A bounce also swaps the sprite to match the new heading: 45 for +Y, 44
                        // for -Y, 46 for -X and 47 for +X. A diagonal fireball is only stepped
                        // back and is not reversed.
                        if (Velocity.X == 0)
                        {
                            Velocity.Y = -Velocity.Y;
                            if (Velocity.Y > 0)
                            {
                                Texture = 45;
                                texture = DungeonBanditGame.Textures[Texture].Texture;
                                Sprite.ChangeTexture(texture);
                            }
                            else
                            {
                                Texture = 44;
                                texture = DungeonBanditGame.Textures[Texture].Texture;
                                Sprite.ChangeTexture(texture);
                            }
                        }
                        else if (Velocity.Y == 0)
                        {
                            Velocity.X = -Velocity.X;
                            if (Velocity.X < 0)
                            {
                                Texture = 46;
                                texture = DungeonBanditGame.Textures[Texture].Texture;
                                Sprite.ChangeTexture(texture);
                            }
                            else
                            {
                                Texture = 47;
                                texture = DungeonBanditGame.Textures[Texture].Texture;
                                Sprite.ChangeTexture(texture);
                            }
                        }
                    }
                }
            }
        }

        // update our ai
        public void Move(float ticks)
        {
            // Live enemies are culled, paused, moved and dispatched to their AI routine. Dead ones
            // only advance their death animation and fade.
            bool Paused = false;
            int dorender;

            Vector2 CameraDistance = new Vector2(0, 0);

            if (Alive)
            {
                // rendering isn't needed for blades, or worms.
                if (AIType == DungeonBanditGame.AITypes.kAI_None || AIType == DungeonBanditGame.AITypes.kAI_Blade || AIType == DungeonBanditGame.AITypes.kAI_WormBody ||
                    AIType == DungeonBanditGame.AITypes.kAI_WormHead)
                    dorender = 0;
                else
                {
                    // adjust for camera position
                    CameraDistance.X = Position.X - DungeonBanditGame.CameraPosition.X;
                    // Culling applies only to types outside the exempt list above, and it returns
                    // before the pause check, movement and light update.
                    if (CameraDistance.X < -MOVEDISTANCE)
                        return;
                    if (CameraDistance.X > MOVEDISTANCE)
                        return;
                    CameraDistance.Y = Position.Y - DungeonBanditGame.CameraPosition.Y;
                    if (CameraDistance.Y < -MOVEDISTANCE)
                        return;
                    if (CameraDistance.Y > MOVEDISTANCE)
                        return;
                }

                // An enemy pauses only while the global pause timer runs and its own CanPause flag
                // is set.
                if (DungeonBanditGame.PauseEnemiesTime > 0 && CanPause)
                    Paused = true;
                else
                    Paused = false;

                if (!Paused)
                {
                    if (AIType == DungeonBanditGame.AITypes.kAI_WormBody)
                    // worm body parts all go in the direction the rest of them went.
                    { }

                    // The worm head moves without tick scaling. Worm bodies fall through to the
                    // timed step below, but MoveWormBody then overwrites Position from the head's
                    // trail.
                    if (AIType == DungeonBanditGame.AITypes.kAI_WormHead)
                    {
                        Position.X += Velocity.X;
                        Position.Y += Velocity.Y;
                    }
                    // Boulders move only in MoveBoulder, after their velocity is clamped at walls.
                    else if (AIType != DungeonBanditGame.AITypes.kAI_Boulder && AIType != DungeonBanditGame.AITypes.kAI_Boulder1
                        && AIType != DungeonBanditGame.AITypes.kAI_Boulder2 && AIType != DungeonBanditGame.AITypes.kAI_Boulder3)
                    {
                        Position.X += Velocity.X * ticks;
                        Position.Y += Velocity.Y * ticks;
                    }
                }

                // AI types with no case here, such as kAI_None, only receive the velocity step
                // above.
                switch (AIType)
                {
                    case DungeonBanditGame.AITypes.kAI_Snake:
                    case DungeonBanditGame.AITypes.kAI_Spider:
                        MoveStandardEnemy(ticks, Paused);
                        break;
                    case DungeonBanditGame.AITypes.kAI_WormBody:
                        MoveWormBody(ticks, Paused);
                        break;
                    case DungeonBanditGame.AITypes.kAI_WormHead:
                        MoveWormHead(ticks, Paused);
                        break;
                    case DungeonBanditGame.AITypes.kAI_SpikeTrap:
                        MoveSpikeTrap(ticks);
                        break;
                    case DungeonBanditGame.AITypes.kAI_Fireball:
                        MoveFireball(ticks);
                        break;
                    case DungeonBanditGame.AITypes.kAI_Blade:
                        MoveBlade(ticks);
                        break;
                    case DungeonBanditGame.AITypes.kAI_Boulder:
                    case DungeonBanditGame.AITypes.kAI_Boulder1:
                    case DungeonBanditGame.AITypes.kAI_Boulder2:
                    case DungeonBanditGame.AITypes.kAI_Boulder3:
                        MoveBoulder(ticks);
                        break;
                }

                if (Light != null)
                    Light.SetPosition(Position);
            }
            else
            {
                // Here AnimationTime continues from its last live value and is capped at 400, so
                // frames 5 to 9 play and then hold on 9.
                DeadTime += ticks;
                AnimationTime += ticks * 1200;
                if (AnimationTime >= 400)
                    AnimationTime = 400;
                Animation = (int)(AnimationTime / 100) + 5;

                // The fade is linear in DeadTime. For example, 0.5 units of ticks after death
                // alpha is 0.5, and it reaches 0 at 1.0.
                alpha = 1.0f - DeadTime;
                if (alpha < 0)
                    alpha = 0;
            }
        }

        /// <summary>
        /// Spawns 20 particles of kind 36 at the enemy. Each gets offsets from -75 to 74, a scale
        /// from 0.5 to 0.995, an animation speed from 20 to 29, and a rotation from 0 to 359.
        /// </summary>
        public void Explode()
        {
            Vector2 offset = new Vector2(0, 0);
            for (int i = 0; i < 20; i++)
            {
                offset.X = DungeonBanditGame.randNum.Next(150) - 75;
                offset.Y = DungeonBanditGame.randNum.Next(150) - 75;
                Particle p = DungeonBanditGame.Particles.CreateParticle(36, Position, offset);
                p.Life = 100;
                p.Scale = 0.5f + (DungeonBanditGame.randNum.Next(100) / 200.0f); 
                p.AnimationSpeed = 20 + DungeonBanditGame.randNum.Next(10);
                p.Rotation = DungeonBanditGame.randNum.Next(360);
            }
        }

        // find the direction they need to go.
        public void FireAtYou(float x, float y, float ticks, int tex)
        {
            // Converts the angle of the offset (x, y) from radians to degrees in the range -180 to
            // 180, takes it relative to Rotation, and adds jitter from -20 to 19.
            float theta = (float)Math.Atan2(y, x);
            float degrees = (float)((theta / Math.PI) * 180);
            float direction = degrees - Rotation;
            direction += DungeonBanditGame.randNum.Next(40) - 20;      // make it not match up exactly

            // Counts down the cooldown. Once it has expired, it reloads only when the target is
            // within 300 on both axes, so the reload happens on the first update the target comes
            // into range.
            if (FireDelay <= 0)
            {
                if (Math.Abs(x) < 300 && Math.Abs(y) < 300)
                {
                    // The reload comes from the per-AI table, scaled by 0.7 and by the game's
                    // difficulty multiplier.
                    FireDelay = DungeonBanditGame.FireDelayAI[(int)AIType] * 0.7f * DungeonBanditGame.DifficultyMultiplier;
                }
            }
            else
                FireDelay -= ticks;
        }

        public void Fire(float rotation, float speed, int texture, int bullettype)
        {
            Vector2 velocity = new Vector2(0, 0);       // magnitude of shot;
            Vector2 dir;
            Vector2 offset = new Vector2(0, 0);
            offset.X = Position.X;
            offset.Y = Position.Y;
            // The firing angle is the enemy's Rotation plus the requested offset, in degrees,
            // turned into a unit vector with cos and sin.
            float direction = Rotation + rotation;
            float dirRadians = DungeonBanditGame.DegreeToRadian(direction);
            dir.Y = (float)Math.Sin(dirRadians);
            dir.X = (float)Math.Cos(dirRadians);

            // Shots inherit the enemy's own velocity. For example, Rotation 90, offset 0 and speed
            // 5 on a still enemy give a velocity of (0, 5).
            velocity.X = Velocity.X + (dir.X * speed);
            velocity.Y = Velocity.Y + (dir.Y * speed);

            // Only kAI_Boulder shooters spawn the shot 16 units along the firing direction. All
            // others spawn at the centre.
            if (AIType == DungeonBanditGame.AITypes.kAI_Boulder)
            {
                offset.X = offset.X + (dir.X * 16);
                offset.Y = offset.Y + (dir.Y * 16);
            }

            Bullet b = DungeonBanditGame.Bullets.CreateBullet(texture, offset, velocity);
            b.Owner = (int)DungeonBanditGame.BulletOwner.kEnemy;

            // Enemy shots live twice as long as the table value for enemy bullets.
            b.Life = DungeonBanditGame.BulletLife[(int)DungeonBanditGame.BulletOwner.kEnemy] * 2;

            b.Power = 2.0f;

            b.Rotation = direction - 90;     // our texture is actually off by 90 degrees.

            b.BulletType = bullettype;
        }

        // check for collisions with player
        public bool IntersectsWithPlayer(ref Player player)
        {
            Vector2 t = new Vector2(0, 0);
            t.X = Math.Abs(Position.X - player.Position.X);
            if (t.X > player.Radius)
                return false;
            t.Y = Math.Abs(Position.Y - player.Position.Y);
            if (t.Y > player.Radius)
                return false;
            return true;
        }

        /// <summary>
        /// Euclidean distance. A zero distance skips the square root and returns 0, and a gap of
        /// (3, 4) returns 5.
        /// </summary>
        public float DistanceFrom(Vector2 pos)
        {
            // return range from the given position to this enemy
            float dx = Position.X - pos.X;
            float dy = Position.Y - pos.Y;
            float distance = (dx * dx) + (dy * dy);
            if (distance > 0) distance = (float)Math.Sqrt(distance);
            return distance;
        }
    }
}
