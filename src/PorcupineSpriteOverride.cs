/*
 * Gives PorcupineCat players custom body graphics by hooking PlayerGraphics. Each hook runs the
 * original method first, then forwards to a PorcupineGraphicModule. A module exists only for
 * players whose slugcat is PorcupineCat and is attached through a ConditionalWeakTable, so it
 * lives only as long as its PlayerGraphics. The module swaps the tail sprite for a mesh, tints
 * that mesh, renames body sprite elements to Porcupine-prefixed ones and dims the player's light
 * in two dream rooms.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using UnityEngine;
using CustomDreamTx;
using On;
using RWCustom;
using HUD;
using SlugBase.Features;
using MonoMod;
using Menu;
using System.Runtime.CompilerServices;

namespace PorcupineCat
{
	[BepInPlugin("Belmetix.PorcupineCat","Porcupine Cat","0.1.0")]
	public class PorcupineSpriteOverride
	{
		public static ConditionalWeakTable<PlayerGraphics,PorcupineGraphicModule> Modules = new ConditionalWeakTable<PlayerGraphics, PorcupineGraphicModule>();
		public SlugBase.Features.PlayerFeature<bool> playerFeature;
		public static void Init()
		{
			
		}
		public PorcupineSpriteOverride(SlugBase.Features.PlayerFeature<bool> playerFeature)
		{
			this.playerFeature = playerFeature;
		}
		/// <summary>
		/// Each call adds every handler again, so running it more than once would make each hook
		/// fire several times.
		/// </summary>
		public void Hook()
		{
			On.PlayerGraphics.ctor += PlayerGraphics_ctor;
			On.PlayerGraphics.DrawSprites += PlayerGraphics_DrawSprites;
			On.PlayerGraphics.InitiateSprites += PlayerGraphics_InitiateSprites;
			On.PlayerGraphics.ApplyPalette += PlayerGraphics_ApplyPalette;
			On.PlayerGraphics.Update += PlayerGraphics_Update;
		}


		private void PlayerGraphics_ctor(On.PlayerGraphics.orig_ctor orig, PlayerGraphics self, PhysicalObject ow)
		{
			orig(self,ow);
			// Other slugcats get no module, so the TryGetValue checks in the other hooks skip
			// them.
			if(self.player.slugcatStats.name == PorcupineDreamRegistry.PorcupineStats)
			{
				Modules.Add(self,new PorcupineGraphicModule(self));
			}
		}
		private void PlayerGraphics_Update(On.PlayerGraphics.orig_Update orig, PlayerGraphics self)
		{
			orig(self);
			if(Modules.TryGetValue(self,out var porc))
			{
				porc.Update();
			}
		}
		private void PlayerGraphics_InitiateSprites(On.PlayerGraphics.orig_InitiateSprites orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
		{
			orig(self,sLeaser, rCam);
			if(Modules.TryGetValue(self,out var porc))
			{
				porc.InitSprites(sLeaser, rCam);
			}
		}
		private void PlayerGraphics_ApplyPalette(On.PlayerGraphics.orig_ApplyPalette orig, PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
		{
			orig(self,sLeaser,rCam, palette);
			if(Modules.TryGetValue(self,out var porc))
			{
				porc.ApplyPalette(sLeaser, rCam,palette);
			}
		}

		private void PlayerGraphics_DrawSprites(On.PlayerGraphics.orig_DrawSprites orig,PlayerGraphics self, RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam,float timeStacker, Vector2 camPos)
		{
			orig(self,sLeaser, rCam,timeStacker,camPos);
			//Index:0. shoulder 1.torso 2.neck&tail 3.head 4.hips 5.legs 6.playerarm0 7.playerarm1 8.OnTop(pole thing) 9.Face
			if(Modules.TryGetValue(self, out var porc))
			{
				porc.Draw(sLeaser,rCam,timeStacker,camPos);
			}
		}

		public class PorcupineGraphicModule
		{
			public Dictionary<int, string> bodyPartName = new Dictionary<int, string>()
			{
				{0,"Body"},
				{1,"Hips"},
				{2,"Tail"},//[2] for tail(mesh)
				{3,"Head"},
				{4,"Legs"},
				{5,"PlayerArm"},
				{6,"PlayerArm"},//[6][7] for ArmWithPole
				{7,"OnTop"},
				{8,"OnTop"},
				{9,"Face"},
			};
			public static Color MLGrey
			{
				get => new Color(0.00f, 0.00f, 0.10f, 1f);
			}
			
			public PlayerGraphics self;
			public PorcupineGraphicModule(PlayerGraphics playerGraphics)
			{
				self = playerGraphics;
			}
			public void Update()
			{
				if(self.player.room == null)
				{
					return;
				}
				// In the two dream rooms the player's light is set to zero alpha and radius on
				// every tick, after the original update has run.
				if((self.player.room.abstractRoom.name == "RMC_D01" || self.player.room.abstractRoom.name == "RMC_AI") && self.lightSource != null)
							{
								self.lightSource.setAlpha = 0f;
								self.lightSource.setRad = 0f;
							}
			}

			public void InitSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
			{
				// Thirteen triangles form a strip over vertices 0-14, each sharing two vertices
				// with the next.
				TriangleMesh.Triangle[] toUse = new TriangleMesh.Triangle[]
				{
					new TriangleMesh.Triangle(0,1,2),
					new TriangleMesh.Triangle(1,2,3),
					new TriangleMesh.Triangle(2,3,4),
					new TriangleMesh.Triangle(3,4,5),
					new TriangleMesh.Triangle(4,5,6),
					new TriangleMesh.Triangle(5,6,7),
					new TriangleMesh.Triangle(6,7,8),
					new TriangleMesh.Triangle(7,8,9),
					new TriangleMesh.Triangle(8,9,10),
					new TriangleMesh.Triangle(9,10,11),
					new TriangleMesh.Triangle(10,11,12),
					new TriangleMesh.Triangle(11,12,13),
					new TriangleMesh.Triangle(12,13,14),
				};
				TriangleMesh porcupineTail = new TriangleMesh("Futile_White", toUse, customColor:true, customUVs:false);
				sLeaser.sprites[2] = porcupineTail;

				// Re-adding to the containers puts the new mesh into the scene; the loop then
				// moves the head sprite in front of sprites 0 to 8, including the tail.
				self.AddToContainer(sLeaser, rCam, null);
				Debug.Log("New tail applied");
				
				for(int i = 0;i < 9;i++)
				{
					sLeaser.sprites[3].MoveInFrontOfOtherNode(sLeaser.sprites[i]);
				}
				
			}
			public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
			{
				// Assumes InitSprites has already replaced sprite 2 with a mesh. For 15 vertices
				// the loop covers 0-9 and skips 6 and 7, so vertices 0-5, 8 and 9 turn MLGrey
				// while 6, 7 and 10-14 are left unchanged here.
				TriangleMesh porcupineTail =(TriangleMesh) sLeaser.sprites[2];
				for(int i = 0;i < porcupineTail.verticeColors.Length - 5;i++)
				{
					if(i == porcupineTail.verticeColors.Length - 8 || i == porcupineTail.verticeColors.Length - 9)
					{
						continue;
					}
					else porcupineTail.verticeColors[i] = MLGrey;
				}
			}
			public void Draw(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam,float timeStacker, Vector2 camPos)
			{
				// Only sprites whose element name starts with the part name listed for that index
				// are touched, and the mesh tail is skipped. An element named HeadX becomes
				// PorcupineHeadX. A name that is already prefixed no longer starts with the part
				// name, so it is skipped at the first check.
				for(int i = 0;i < 9;i++)
				{
					if(!(sLeaser.sprites[i] as FFacetElementNode).element.name.StartsWith(bodyPartName[i]))
					{
						continue;
					}
					if(i == 2)continue;//for tail is mesh
					if(!(sLeaser.sprites[i] as FFacetElementNode).element.name.StartsWith("Porcupine"))
					{
						(sLeaser.sprites[i] as FFacetElementNode).element = Futile.atlasManager.GetElementWithName($"Porcupine{(sLeaser.sprites[i] as FFacetElementNode).element.name}");
					}
				};
			}
		}
	}
}
