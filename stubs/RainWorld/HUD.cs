// Plain stand-in for the game's HUD: parts that update each frame, a text prompt and a dialog box
// that keep their lines and print each one as it shows; plus the MoreSlugcats and menu types the
// mod names.
using System;
using System.Collections.Generic;

namespace HUD
{
    public interface IOwnAHUD { }

    public class HudPart
    {
        public HUD hud;
        public HudPart(HUD hud) { this.hud = hud; }
        public virtual void Update() { }
    }

    public class HUD
    {
        public IOwnAHUD owner;
        public RainWorld rainWorld;
        public List<HudPart> parts = new List<HudPart>();
        public TextPrompt textPrompt;
        public DialogBox dialogBox;

        public HUD(IOwnAHUD owner, RainWorld rainWorld) { this.owner = owner; this.rainWorld = rainWorld; }

        public void AddPart(HudPart part) => parts.Add(part);

        /// <summary>
        /// Adds only the text prompt and, with MSC, the speedrun timer; the game's single-player
        /// HUD also adds the food and karma meters, the map and more.
        /// </summary>
        public void InitSinglePlayerHud(RoomCamera cam) => On.HUD.HUD.InitSinglePlayerHud_Chain((self, c) =>
        {
            self.AddPart(self.textPrompt = new TextPrompt(self));
            if (ModManager.MSC) self.AddPart(new MoreSlugcats.SpeedRunTimer(self));
        })(this, cam);

        public DialogBox InitDialogBox()
        {
            if (dialogBox == null) AddPart(dialogBox = new DialogBox(this));
            return dialogBox;
        }

        public void Update()
        {
            foreach (HudPart part in parts.ToArray()) part.Update();
        }
    }

    public class TextPrompt : HudPart
    {
        public List<string> messages = new List<string>();
        public TextPrompt(HUD hud) : base(hud) { }

        /// <summary>
        /// Here wait, time, darken and hideHud are ignored, and the line is kept and printed at
        /// once rather than shown on screen after its wait.
        /// </summary>
        public void AddMessage(string text, int wait, int time, bool darken, bool hideHud)
        {
            messages.Add(text);
            Console.WriteLine("[prompt] " + text);
        }
    }

    /// <summary>Shows one message at a time, for 40 frames plus a frame a character plus its linger.</summary>
    public class DialogBox : HudPart
    {
        public class Message
        {
            public string text;
            public int linger;
        }

        public List<Message> messages = new List<Message>();
        public List<string> shownMessages = new List<string>();
        public Message CurrentMessage;
        private int showTime;

        public DialogBox(HUD hud) : base(hud) { }

        public bool ShowingAMessage => CurrentMessage != null;

        public void NewMessage(string text, int extraLinger) => NewMessage(text, 0f, 0f, extraLinger);

        /// <summary>
        /// Here xOrientation and yPos are dropped, so no placement is kept.
        /// </summary>
        public void NewMessage(string text, float xOrientation, float yPos, int extraLinger)
        {
            messages.Add(new Message { text = text, linger = extraLinger });
            if (CurrentMessage == null) ShowNext();
        }

        public override void Update()
        {
            if (CurrentMessage != null && --showTime <= 0)
            {
                CurrentMessage = null;
                ShowNext();
            }
        }

        private void ShowNext()
        {
            if (messages.Count == 0) return;
            CurrentMessage = messages[0];
            messages.RemoveAt(0);
            showTime = 40 + CurrentMessage.text.Length + CurrentMessage.linger;
            shownMessages.Add(CurrentMessage.text);
            Console.WriteLine("[dialog] " + CurrentMessage.text);
        }
    }
}

namespace MoreSlugcats
{
    public class SpeedRunTimer : HUD.HudPart
    {
        public SpeedRunTimer(HUD.HUD hud) : base(hud) { }
    }

    public static class MoreSlugcatsEnums
    {
        public static class MSCSoundID
        {
            public static readonly SoundID Ghost_Ping_Base = new SoundID("Ghost_Ping_Base", true);
        }
    }
}

namespace Menu
{
    public class MenuScene
    {
        public class SceneID : ExtEnum<SceneID>
        {
            public SceneID(string value, bool register = false) : base(value, register) { }
        }
    }
}
