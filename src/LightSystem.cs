/*
 * Keeps a list of game lights, brightening and dimming pulsing ones on each update and letting
 * callers pick out active lights near the camera. DeleteItem only queues a light, and Update drops
 * queued lights after its animation pass, so a deleted light still pulses for that tick.
 */
using System;
using System.Collections.Generic;

using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Imaging;
using Sce.PlayStation.Core.Audio;

namespace DungeonBandit
{
	public class LightSystem
	{
		public LinkedList<GameLight> LightList;
		/// <summary>
		/// Filled by DeleteItem and emptied at the end of each Update.
		/// </summary>
		LinkedList<GameLight> LightsToRemove;
		
		public LightSystem()
		{
			LightList = new LinkedList<GameLight>();
			LightsToRemove = new LinkedList<GameLight>();
		}
		
		public GameLight CreateLight()
		{
			GameLight Temp = new GameLight();
			AddItem(Temp);
			
			return Temp;
		}
		
		public void AddItem(GameLight p)
		{
			LightList.AddLast(p);
		}
		
		public void DeleteItem(GameLight p)
		{
			LightsToRemove.AddLast(p);
		}
		
		public int GetNumLights()
		{
			return LightList.Count;
		}
		
		public void RemoveAllLights()
		{
			LinkedListNode<GameLight> Node = LightList.First;
			while(Node != null )
			{				
				DeleteItem(Node.Value);
				
				Node = Node.Next;
			}
		
			// This Update call drops every queued light, leaving the list empty, after advancing
			// pulses once.
			Update(1.0f);
		}
		
		public void Clear()
		{
			LightList.Clear();
		}

		public void Update(float ticks)
		{
			LinkedListNode<GameLight> Node = LightList.First;
			while(Node != null )
			{				
				GameLight g = Node.Value;
				
				if(g.Pulse)
				{
					g.EffectTime += ticks * g.PulseSpeed;
					
					// The factor swings between 0.4 and 1.0, so at an EffectTime of π/2 the light
					// shows its full original colour.
					float c = (float)Math.Sin(g.EffectTime) * .3f + .7f;
					g.R = c * g.OrigR;
					g.G = c * g.OrigG;
					g.B = c * g.OrigB;
				}
				
				Node = Node.Next;
			}
			
			Node = LightsToRemove.First;
			while(Node != null )
			{				
				GameLight g = Node.Value;
				
				// A light queued twice does no harm, since removing an absent item just returns
				// false.
				LightList.Remove(g);
				
				Node = Node.Next;	
			}
			
			LightsToRemove.Clear();
		}

		public void Draw()
		{
			LinkedListNode<GameLight> Node = LightList.First;
			while(Node != null )
			{				
				GameLight g = Node.Value;

				Node = Node.Next;	
			}
		}
		
		/// <summary>
		/// Appends to LocalLights without clearing it first.
		/// </summary>
		public void GetLocalLights(ref LightSystem LocalLights)
		{
			LinkedListNode<GameLight> Node = LightList.First;
			while(Node != null )
			{
				GameLight g = Node.Value;
				
				if(g.Active)
				{
					float DistX = DungeonBanditGame.CameraPosition.X - g.Position.X;
					float DistY = DungeonBanditGame.CameraPosition.Y - g.Position.Y;
					// Squared distance avoids a square root; an offset of (300, 400) gives 250000,
					// above 230400, so that light is left out.
					float Dist = DistX * DistX + DistY * DistY;
					if(Dist < 480.0f * 480.0f) LocalLights.AddItem(g); // rough estimation since we are pythagoring on screen space
				}
				
				Node = Node.Next;	
			}
		}
	}
}
