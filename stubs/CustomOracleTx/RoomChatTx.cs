// Small working replacement for the library's RoomChatTx, written from the mod's calls: a room
// object that, after its wait, fills its events through AddTextEvents and shows them in the HUD
// dialog box one after another, then destroys itself.
using System.Collections.Generic;

public class RoomChatTx : UpdatableAndDeletable
{
    public class TextEvent : Conversation.TextEvent
    {
        private readonly RoomChatTx chat;
        private readonly HUD.DialogBox dialogBox;

        public TextEvent(RoomChatTx owner, string text, HUD.DialogBox dialogBox, int initWait, int textLinger) : base(null, initWait, text, textLinger)
        {
            chat = owner;
            this.dialogBox = dialogBox;
        }

        public override void Activate()
        {
            isActivated = true;
            dialogBox.NewMessage(text, chat.xOrientation, chat.yPos, textLinger);
        }

        public override bool IsOver => isActivated && !dialogBox.ShowingAMessage;
    }

    /// <summary>Silence for its frames.</summary>
    public class PauseEvent : Conversation.DialogueEvent
    {
        private readonly int pauseFrames;
        public PauseEvent(RoomChatTx owner, HUD.DialogBox dialogBox, int initWait, int pauseFrames) : base(null, initWait) { this.pauseFrames = pauseFrames; }
        public override bool IsOver => isActivated && age >= pauseFrames;
    }

    public int preWaitCounter;
    public string chatName;
    public float xOrientation, yPos;
    private readonly Conversation chat = new Conversation(Conversation.ID.None, null);
    private bool started;

    public RoomChatTx(Room room, int preWaitCounter, string chatName, float xOrientation, float yPos)
    {
        this.room = room;
        this.preWaitCounter = preWaitCounter;
        this.chatName = chatName;
        this.xOrientation = xOrientation;
        this.yPos = yPos;
    }

    public List<Conversation.DialogueEvent> events => chat.events;

    public override void Update(bool eu)
    {
        if (preWaitCounter > 0)
        {
            preWaitCounter--;
            return;
        }
        if (!started)
        {
            started = true;
            AddTextEvents(room.game.cameras[0].hud.InitDialogBox());
        }
        chat.Update();
        if (chat.slatedForDeletion) Destroy();
    }

    public virtual void AddTextEvents(HUD.DialogBox dialogBox) { }

    public string Translate(string s) => room.game.rainWorld.inGameTranslator.Translate(s);
}
