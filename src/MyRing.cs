/*
 * Draws a detection ring (a faint circle, twelve rotating tick marks and an info illustration)
 * centred on the pacemaker object if one is set, or else on the owning player. Update advances a
 * static timer that hides, shows and then blinks the info image. After 500 ticks it also switches
 * the radius animation from growing to shrinking. DrawSprites reads the radius, rotation and flags
 * that Update leaves and places every sprite relative to the camera each frame.
 */
using UnityEngine;
namespace PorcupineCat
{
	public class MyRing : CosmeticSprite
	{
		//Provide for pacemaker, showing a detect range by the Pacemaker
		public static Room myRoom;
		public Vector2? SetPos = null;
		public Color color;
		public int rotate;
		public float changeCounter;
		public float setRad;
		public bool radChanged = false;
		public PhysicalObject pacemaker;
		public bool isTherePacemaker;
		public Player player;
		public static int timer;
		public bool showInfo = false;
		public bool shallFade = false;
		/// <summary>
		/// Resets the static timer, so creating a new ring restarts the popup schedule for every
		/// ring, and stores the room in the static myRoom.
		/// </summary>
		public MyRing(Room currentRoom, Vector2 pos, Player owner)
		{
			this.pos = pos;
			this.changeCounter = 0f;
			this.player = owner;
			this.SetPos = pos;
			this.showInfo = false;
			this.shallFade = false;
			MyRing.timer = 0;
			MyRing.myRoom = currentRoom;
		}

		/// <summary>
		/// Eases between the two radii: 1.57075 is about pi/2, so sin maps counter 0..1 onto 0..1
		/// with a fast start and slow finish; counter 0.5 gives sin(0.785)≈0.71, so 0→10 yields
		/// about 7.1.
		/// </summary>
		public float ChangeRad(float from, float to, float counter)
		{
			return Mathf.Lerp(from, to, Mathf.Sin(1.57075f * counter));
		}

		/// <summary>
		/// Sprites 0 to 12 go to the given container, or BackgroundShortcuts when it is null; the
		/// loop stops before the last index so info sprite 13 can go to Foreground instead.
		/// </summary>
		public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam,FContainer newContatiner)
		{
			if(newContatiner == null)
			{
				newContatiner = rCam.ReturnFContainer("BackgroundShortcuts");
			}
			for(int i = 0;i < sLeaser.sprites.Length - 1;i++)
			{
				newContatiner.AddChild(sLeaser.sprites[i]);
			}
			rCam.ReturnFContainer("Foreground").AddChild(sLeaser.sprites[13]);
		}
		public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			this.color = new Color(0f,0f,0f);
			// Index 0 is the circle, 1 to 12 are pixel ticks and 13 is the info image; every loop
			// here and in DrawSprites relies on 13 being the last index.
			sLeaser.sprites = new FSprite[14];
			sLeaser.sprites[0] = new FSprite("Futile_White", true);
			sLeaser.sprites[0].shader = rCam.game.rainWorld.Shaders["VectorCircle"];
			sLeaser.sprites[0].color = color;
			for(int i = 1;i < sLeaser.sprites.Length - 1;i++)
			{
				sLeaser.sprites[i] = new FSprite("pixel",true);
				sLeaser.sprites[i].color = color;
			}
			sLeaser.sprites[13] = new FSprite("illustrations/PacemakerInfo",true);
			sLeaser.sprites[13].shader = rCam.game.rainWorld.Shaders["Projection"];
			AddToContainer(sLeaser,rCam,null);
		}
		public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser,RoomCamera rCam,float timeStacker, Vector2 camPos)
		{
			base.DrawSprites(sLeaser,rCam,timeStacker,camPos);
			// Alpha stays 0.04 while the ring grows; once fading starts it climbs toward 0.2 with
			// changeCounter, so the ring brightens as it shrinks.
			sLeaser.sprites[0].alpha = radChanged == false? 0.04f : Mathf.Lerp(0.04f,0.2f,changeCounter);
			sLeaser.sprites[0].scale = setRad;
			if(pacemaker != null)
			{
				sLeaser.sprites[0].x = Vector2.Lerp(pacemaker.firstChunk.lastPos,pacemaker.firstChunk.pos,timeStacker).x - camPos.x;
				sLeaser.sprites[0].y = Vector2.Lerp(pacemaker.firstChunk.lastPos,pacemaker.firstChunk.pos,timeStacker).y - camPos.y;
				sLeaser.sprites[13].x = Vector2.Lerp(pacemaker.firstChunk.lastPos,pacemaker.firstChunk.pos,timeStacker).x - camPos.x - 100f;
				sLeaser.sprites[13].y = Vector2.Lerp(pacemaker.firstChunk.lastPos,pacemaker.firstChunk.pos,timeStacker).y - camPos.y + 180f;
			}
			else if(player != null)
			{
				sLeaser.sprites[0].x = Vector2.Lerp(player.firstChunk.lastPos,player.firstChunk.pos,timeStacker).x - camPos.x;
				sLeaser.sprites[0].y = Vector2.Lerp(player.firstChunk.lastPos,player.firstChunk.pos,timeStacker).y - camPos.y;

				sLeaser.sprites[13].x = Vector2.Lerp(player.firstChunk.lastPos,player.firstChunk.pos,timeStacker).x - camPos.x - 100f;
				sLeaser.sprites[13].y = Vector2.Lerp(player.firstChunk.lastPos,player.firstChunk.pos,timeStacker).y - camPos.y + 180f;
			}
			// At the full radius of 10 the ticks sit 84 units from the centre.
			float scaleRad = (8.4f) * setRad;
			for(int i = 1;i < sLeaser.sprites.Length - 1;i++)
			{
				// Ticks are spaced 30 degrees apart and all turned by rotate: with rotate 10, tick
				// 4 sits at 3/12*360+10 = 100 degrees.
				float deg = (float)(i - 1) / (sLeaser.sprites.Length - 2) * 360f + rotate;
				Vector2 position;
				if(pacemaker != null)
				{
					position = Vector2.Lerp(pacemaker.firstChunk.lastPos,pacemaker.firstChunk.pos,timeStacker) + scaleRad * RWCustom.Custom.DegToVec(deg);
					sLeaser.sprites[i].x = position.x - camPos.x;
					sLeaser.sprites[i].y = position.y - camPos.y;
				}
				else if(player != null)
				{
					position = Vector2.Lerp(player.firstChunk.lastPos,player.firstChunk.pos,timeStacker) + scaleRad * RWCustom.Custom.DegToVec(deg);
					sLeaser.sprites[i].x = position.x - camPos.x;
					sLeaser.sprites[i].y = position.y - camPos.y;
				}
				sLeaser.sprites[i].scaleX = 4f;
				sLeaser.sprites[i].scaleY = 8f;
				sLeaser.sprites[i].rotation = deg;
			}

			for(int i = 0;i < sLeaser.sprites.Length -1;i++)
			{
				sLeaser.sprites[i].isVisible = this.isTherePacemaker;
			}
			sLeaser.sprites[13].isVisible = showInfo;
		}
		
		public override void Update(bool eu)
		{
			base.Update(eu);
			if(base.room == null)
			{
				return;
			}
			// Every live ring increments the shared timer; 0-99 hidden, 100-299 shown, 300-500
			// blinking, then fade, and after 550 the circle and ticks are hidden.
			MyRing.timer++;
			if(MyRing.timer < 100)
			{

				showInfo = false;
			}
			else if(MyRing.timer < 300)
			{
				this.showInfo = true;
			}
			else if(MyRing.timer <= 500)
			{
				// sin(0.1*pi*t) has a 20-tick period, so the info image blinks 10 ticks on and 10
				// off.
				this.showInfo = Mathf.Sin(0.1f * MyRing.timer * Mathf.PI) < 0 ? false : true;
			}
			else
			{
				showInfo = false;
				shallFade = true;
			}
			if(timer > 550)
			{
				isTherePacemaker = false;
			}

			if(SetPos != null)
			{
				pos = SetPos.Value;
			}
			if(rotate < 360)
			{
				rotate++;
			}
			else
			{
				rotate = 0;
			}
			// Steps by 0.02 up to about 1.0, so each grow or shrink takes roughly 50 ticks.
			if(changeCounter <= 0.98f)
			{
				changeCounter+=0.02f;
			}
			if(shallFade == false)
			{
				setRad = ChangeRad(0f, 10f, changeCounter);
			}
			else
			{
				// On the first fading tick the counter restarts from zero so the shrink uses the
				// whole easing curve; radChanged stops this reset from repeating.
				if(!radChanged)
				{
					changeCounter = 0f;
					radChanged = true;
				}
				setRad = ChangeRad(10f,0f,changeCounter);
			}
		}
		
		
		
	} 
}
