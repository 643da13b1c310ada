/*
 * Holds one reaction on a chat message as bindable state. The ID, name, count, index and ownership
 * setters pass through SetField, inherited from BaseEntityModel. UserList and OnCompleted are
 * plain auto-properties, so they do not go through SetField.
 */
using System.Collections.Generic;
using Microsoft.Maui.Platform;
using SchoolApp.Base.Controls;
using SchoolApp.Base.ViewModels;
namespace SchoolApp.Models;

public class ChatReaction : BaseEntityModel {
    private int _MessageID;
    private int _ReactionID;
    private string _Name;
    private int _Count;
    private int _Index;
    private bool _IsMyReaction;
    public int MessageID {
        get => _MessageID;
        set => this.SetField(ref _MessageID, value);
    }
    public int ReactionID {
        get => _ReactionID;
        set => this.SetField(ref _ReactionID, value);
    }

    public string Name {
        get => _Name;
        set => this.SetField(ref _Name, value);
    }

    public int Count {
        get => _Count;
        set => this.SetField(ref _Count, value);
    }

    public int Index {
        get => _Index;
        set => this.SetField(ref _Index, value);
    }

    public bool IsMyReaction {
        get => _IsMyReaction;
        set => this.SetField(ref _IsMyReaction, value);
    }

    public List<string> UserList { get; set; }

    /// <summary>
    /// Only stored here; nothing in this class invokes the callback.
    /// </summary>
    public System.Action OnCompleted { get; set; }

    public ChatReaction() { }
}
