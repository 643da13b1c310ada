// Stand-in for the school web API the app calls: messages (api/UserMessage), teachers (api/Teacher)
// and chat (api/ChatMessage), and for the Azure blob storage the app uploads message files to
// (blob/..., the BlobEndpoint the app's StorageConnectionString names when SCHOOLAPP_SERVER_URL is set).
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.messages.json; Map adds the area's endpoints.
using Newtonsoft.Json;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<MessageRecord> Messages { get; set; } = new();
    public List<ChatRecord> Chats { get; set; } = new();
    public List<MessageGroupRecord> MessageGroups { get; set; } = new();
    /// <summary>
    /// The reactions a message or chat message can get (an emoji each).
    /// </summary>
    public List<ReactionRecord> Reactions { get; set; } = new();
    /// <summary>
    /// The files the app uploaded to the blob storage, by container/name; kept while the server runs.
    /// </summary>
    [JsonIgnore] public Dictionary<string, BlobRecord> Blobs { get; } = new();
}

public static class MessagesApi
{
    const int PageSize = 20;

    public static void Map(WebApplication app, Store store)
    {
        #region api/UserMessage

        app.MapGet("api/UserMessage/GetMessageGroupData", (HttpContext c, bool includeMessageGroupFilter) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var groups = store.MessageGroups.Where(x => Owns(user, x)).Select(g =>
                {
                    var model = Simple<MessageGroupModel>(store, g);
                    model.MessageGroupFilter = includeMessageGroupFilter ? Addressees(store, g) : null;
                    // The newest message of each conversation of the group.
                    model.MessageModels = store.Messages.Where(x => !x.Removed && (x.FromGroupID == g.ID || x.ToGroupID == g.ID))
                        .GroupBy(x => x.FromGroupID == g.ID ? x.ToGroupID : x.FromGroupID)
                        .Select(x => x.OrderByDescending(m => m.Date).First())
                        .OrderByDescending(x => x.Date)
                        .Select(x => new MessageModel
                        {
                            ID = x.ID,
                            MessageGroupFromID = x.FromGroupID,
                            MessageGroupToID = x.ToGroupID,
                            MessageGroupName = Name(store, store.MessageGroups.FirstOrDefault(m => m.ID == (x.FromGroupID == g.ID ? x.ToGroupID : x.FromGroupID))),
                            Message = x.Text,
                            CreatedDate = x.Date,
                            MessageStatus = Status(x.ToGroupID == g.ID, x.ReadBy, x.ToUserIDs, user),
                            IsReceived = x.ToGroupID == g.ID,
                            MessageType = x.Type,
                        }).ToList();
                    return model;
                }).ToList();
                return Json(new MessageGroupListModel { MessageGroupModels = groups });
            }
        }).RequireAuthorization();

        app.MapGet("api/UserMessage/GetMessageGroupMessages", (HttpContext c, int selectedMessageGroupID, int senderMessageGroupID) =>
            GroupMessages(c, store, selectedMessageGroupID, senderMessageGroupID, null)).RequireAuthorization();

        app.MapGet("api/UserMessage/GetAdditionalMessageGroupMessages", (HttpContext c, int selectedMessageGroupID, int senderMessageGroupID, int lastID) =>
            GroupMessages(c, store, selectedMessageGroupID, senderMessageGroupID, lastID)).RequireAuthorization();

        app.MapPost("api/UserMessage/ChangeStatus", (HttpContext c, int messageGroupFromId, int messageGroupToId) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                if (!Owns(user, store.MessageGroups.FirstOrDefault(x => x.ID == messageGroupToId)))
                {
                    return Json(false);
                }
                foreach (var message in store.Messages.Where(x => x.FromGroupID == messageGroupFromId && x.ToGroupID == messageGroupToId && !x.ReadBy.Contains(user.ID)))
                {
                    message.ReadBy.Add(user.ID);
                }
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/SendMessage", async (HttpContext c) =>
        {
            var model = await Body<SendMessageFilesModel>(c.Request);
            return SendGroupMessage(c, store, model, false);
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/SendMessageFiles", async (HttpContext c) =>
        {
            var model = await Body<SendMessageFilesModel>(c.Request);
            return SendGroupMessage(c, store, model, true);
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/UpdateGroupMessage", async (HttpContext c) =>
        {
            var model = await Body<UpdateMessageModel>(c.Request);
            lock (store.Sync)
            {
                var message = OwnMessage(c, store, model?.MessageID, model?.MessageGroupFromID);
                if (message == null || message.Type != MessageType.Text || string.IsNullOrWhiteSpace(model.Message))
                {
                    return Json(false);
                }
                message.Text = model.Message;
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/DeleteGroupMessage", async (HttpContext c) =>
        {
            var model = await Body<DeleteMessageModel>(c.Request);
            lock (store.Sync)
            {
                var message = OwnMessage(c, store, model?.MessageID, model?.MessageGroupFromID);
                if (message == null)
                {
                    return Json(false);
                }
                message.Removed = true;
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/UserMessage/ChangeReaction", async (HttpContext c) =>
        {
            var model = await Body<MessageChangeReactionModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var message = store.Messages.FirstOrDefault(x => x.ID == model?.MessageID && !x.Removed);
                var groups = store.MessageGroups.Where(x => x.ID == message?.FromGroupID || x.ID == message?.ToGroupID);
                if (message == null || !groups.Any(x => Owns(user, x)))
                {
                    return Results.NotFound();
                }
                return Json(new MessageChangeReactionResultModel { ChangeReactions = ChangeReaction(store, message.Reactions, user, model.Reaction) });
            }
        }).RequireAuthorization();

        #endregion

        #region api/Teacher

        app.MapPost("api/Teacher/GetTeacherList", (HttpContext c, int pupilID) =>
        {
            lock (store.Sync)
            {
                var pupil = store.PupilsOf(store.ActingUser(c)).FirstOrDefault(x => x.ID == pupilID);
                if (pupil == null)
                {
                    return Results.NotFound();
                }
                var teacherIDs = store.Classes.FirstOrDefault(x => x.ID == pupil.ClassID)?.TeacherIDs ?? new List<int>();
                return Json(teacherIDs.Select((id, index) =>
                {
                    var teacher = store.FindPerson(UserGroupType.Teacher, id);
                    var disciplines = teacher.Disciplines.Select(x => new PupilTeacherDisciplineModel { DisciplineName = x, DisciplineType = PupilTeacherDisciplineType.Discipline }).ToList();
                    // The first teacher of a class is its class teacher.
                    if (index == 0)
                    {
                        disciplines.Insert(0, new PupilTeacherDisciplineModel { DisciplineType = PupilTeacherDisciplineType.ClassTeacher });
                    }
                    return new PupilTeacherModel
                    {
                        TeacherID = teacher.ID,
                        TeacherFullName = teacher.FullName,
                        Disciplines = disciplines,
                        CustomData = new[] { ("E-mail", teacher.Email), ("Phone", teacher.Phone) }.Where(x => x.Item2 != null)
                            .Select(x => new PupilTeacherCustomDataModel { Name = x.Item1, Value = x.Item2 }).ToList(),
                        MessageGroupID = store.MessageGroups.FirstOrDefault(x => x.UserType == UserGroupType.Teacher && x.PersonID == id)?.ID,
                    };
                }).ToList());
            }
        }).RequireAuthorization();

        #endregion

        #region api/ChatMessage

        app.MapGet("api/ChatMessage/GetChatList", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var chats = store.Chats.Where(x => x.MemberUserIDs.Contains(user.ID)).Select(chat =>
                {
                    var last = chat.Messages.Where(x => !x.Removed).OrderByDescending(x => x.Date).FirstOrDefault();
                    var model = new ChatModel
                    {
                        ChatID = chat.ID,
                        ChatName = chat.Name,
                        IsChatOwner = chat.OwnerUserID == user.ID,
                        Users = ChatUsers(store, chat),
                        MessageStatus = MessageStatus.Read,
                    };
                    if (last != null)
                    {
                        model.UserID = last.FromUserID;
                        model.UserFullName = UserName(store, last.FromUserID);
                        model.Message = last.Text;
                        model.CreatedDate = last.Date;
                        model.IsReceived = last.FromUserID != user.ID;
                        model.MessageType = last.Type;
                        model.MessageStatus = Status(model.IsReceived, last.ReadBy, chat.MemberUserIDs, user);
                    }
                    return model;
                }).OrderByDescending(x => x.CreatedDate).ToList();
                return Json(new ChatListModel { ChatModels = chats });
            }
        }).RequireAuthorization();

        app.MapGet("api/ChatMessage/GetChatMessages", (HttpContext c, int selectedChatID) =>
            ChatMessages(c, store, selectedChatID, null)).RequireAuthorization();

        app.MapGet("api/ChatMessage/GetAdditionalChatMessages", (HttpContext c, int selectedChatID, int lastID) =>
            ChatMessages(c, store, selectedChatID, lastID)).RequireAuthorization();

        app.MapPost("api/ChatMessage/ChangeStatus", (HttpContext c, int chatId, int messageId) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var chat = store.Chats.FirstOrDefault(x => x.ID == chatId && x.MemberUserIDs.Contains(user.ID));
                if (chat == null)
                {
                    return Json(false);
                }
                // Everything up to the last message the member has seen.
                foreach (var message in chat.Messages.Where(x => x.ID <= messageId && !x.ReadBy.Contains(user.ID)))
                {
                    message.ReadBy.Add(user.ID);
                }
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/ChatMessage/SendChatMessage", async (HttpContext c) =>
        {
            var model = await Body<SendChatMessageFilesModel>(c.Request);
            return SendChatMessage(c, store, model, false);
        }).RequireAuthorization();

        app.MapPost("api/ChatMessage/SendChatMessageFiles", async (HttpContext c) =>
        {
            var model = await Body<SendChatMessageFilesModel>(c.Request);
            return SendChatMessage(c, store, model, true);
        }).RequireAuthorization();

        app.MapPost("api/ChatMessage/UpdateChatMessage", async (HttpContext c) =>
        {
            var model = await Body<UpdateChatMessageModel>(c.Request);
            lock (store.Sync)
            {
                var message = OwnChatMessage(c, store, model?.ChatID, model?.MessageID);
                if (message == null || message.Type != MessageType.Text || string.IsNullOrWhiteSpace(model.Message))
                {
                    return Json(false);
                }
                message.Text = model.Message;
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/ChatMessage/DeleteChatMessage", async (HttpContext c) =>
        {
            var model = await Body<DeleteChatMessageModel>(c.Request);
            lock (store.Sync)
            {
                var message = OwnChatMessage(c, store, model?.ChatID, model?.MessageID);
                if (message == null)
                {
                    return Json(false);
                }
                message.Removed = true;
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/ChatMessage/ChangeReaction", async (HttpContext c) =>
        {
            var model = await Body<ChatMessageChangeReactionModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var message = store.Chats.Where(x => x.MemberUserIDs.Contains(user.ID)).SelectMany(x => x.Messages).FirstOrDefault(x => x.ID == model?.MessageID && !x.Removed);
                if (message == null)
                {
                    return Results.NotFound();
                }
                var changes = ChangeReaction(store, message.Reactions, user, model.Reaction);
                return Json(new ChatMessageChangeReactionResultModel
                {
                    ChangeReactions = changes.Select(x => new ChatMessageChangeReactionItemResultModel { Reaction = x.Reaction, IsIncrement = x.IsIncrement }).ToList()
                });
            }
        }).RequireAuthorization();

        #endregion

        #region blob storage

        // Container creation (PUT ?restype=container): containers need no record here.
        app.MapPut("blob/{container}", () => Results.StatusCode(201));

        // Upload (PUT with the file as body), or setting the content type (PUT ?comp=properties).
        app.MapPut("blob/{container}/{**name}", async (HttpContext c, string container, string name) =>
        {
            // Uploads here are accepted with no signature check and no x-ms-blob-type header.
            // Azure's Put Blob rejects an unauthorized request and also rejects one that lacks
            // that header. This stub takes any body under any container and blob name.
            var key = container + "/" + name;
            var contentType = c.Request.Headers["x-ms-blob-content-type"].FirstOrDefault();
            if (c.Request.Query["comp"] == "properties")
            {
                lock (store.Sync)
                {
                    if (!store.Blobs.TryGetValue(key, out var blob))
                    {
                        return Results.NotFound();
                    }
                    // When the properties call has no x-ms-blob-content-type header, the stub
                    // keeps the stored content type. Azure's Set Blob Properties instead clears
                    // the content type when that header is absent.
                    blob.ContentType = contentType ?? blob.ContentType;
                }
                return Results.Ok();
            }
            using var body = new MemoryStream();
            await c.Request.Body.CopyToAsync(body);
            lock (store.Sync)
            {
                // The blob is kept only in this in-memory dictionary and is replaced whole on each
                // upload. The container never has to be created first, whereas Azure answers 404
                // when putting a blob into a container that does not exist.
                store.Blobs[key] = new BlobRecord { Content = body.ToArray(), ContentType = contentType ?? c.Request.ContentType ?? "application/octet-stream" };
            }
            c.Response.Headers.ETag = "\"" + DateTime.UtcNow.Ticks + "\"";
            c.Response.Headers.LastModified = DateTime.UtcNow.ToString("R");
            return Results.StatusCode(201);
        });

        app.MapGet("blob/{container}/{**name}", (string container, string name) =>
        {
            lock (store.Sync)
            {
                // A download returns only the stored bytes and content type. Unlike Azure's Get
                // Blob, it sends no ETag, Last-Modified or x-ms-blob-type headers and ignores any
                // Range header.
                return store.Blobs.TryGetValue(container + "/" + name, out var blob) ? Results.Bytes(blob.Content, blob.ContentType) : Results.NotFound();
            }
        });

        #endregion
    }

    #region Message groups

    static bool Owns(UserRecord user, MessageGroupRecord group)
    {
        return group != null && group.UserType == user.UserType && group.PersonID == user.PersonID;
    }

    /// <summary>
    /// A parent writes for one of its children: the group's name carries the child's.
    /// </summary>
    static string Name(Store store, MessageGroupRecord group)
    {
        if (group == null)
        {
            return null;
        }
        var name = store.FindPerson(group.UserType, group.PersonID)?.FullName;
        return group.UserType == UserGroupType.Parent ? $"{name} ({store.FindPerson(UserGroupType.Pupil, group.PupilID)?.FullName})" : name;
    }

    /// <summary>
    /// The person who writes in a group (the parent, not the child, of a parent's group).
    /// </summary>
    static string Person(Store store, int groupID)
    {
        var group = store.MessageGroups.FirstOrDefault(x => x.ID == groupID);
        return group == null ? null : store.FindPerson(group.UserType, group.PersonID)?.FullName;
    }

    static T Simple<T>(Store store, MessageGroupRecord group) where T : MessageGroupSimpleModel, new()
    {
        return new T
        {
            MessageGroupID = group.ID,
            MessageGroupName = Name(store, group),
            Users = new List<MessageGroupUserModel> { new MessageGroupUserModel { FullName = Person(store, group.ID) } },
        };
    }

    static int PupilOf(MessageGroupRecord group)
    {
        return group.UserType == UserGroupType.Pupil ? group.PersonID : group.PupilID;
    }

    /// <summary>
    /// Whom a group may write to: a teacher the pupils and parents of its classes (one filter a class),
    /// a pupil or parent the teachers of the pupil's class.
    /// </summary>
    static List<MessageGroupFilterModel> Addressees(Store store, MessageGroupRecord group)
    {
        if (group.UserType == UserGroupType.Teacher)
        {
            return store.Classes.Where(x => x.TeacherIDs.Contains(group.PersonID)).Select(x => new MessageGroupFilterModel
            {
                FilterID = x.ID,
                FilterName = x.Name,
                MessageGroups = store.MessageGroups.Where(g => g.UserType != UserGroupType.Teacher && store.FindPerson(UserGroupType.Pupil, PupilOf(g))?.ClassID == x.ID)
                    .Select(g => Simple<MessageGroupSimpleModel>(store, g)).ToList(),
            }).ToList();
        }

        var pupilClass = store.Classes.FirstOrDefault(x => x.ID == store.FindPerson(UserGroupType.Pupil, PupilOf(group))?.ClassID);
        return pupilClass == null ? new List<MessageGroupFilterModel>() : new List<MessageGroupFilterModel>
        {
            new MessageGroupFilterModel
            {
                FilterID = pupilClass.ID,
                FilterName = pupilClass.Name,
                MessageGroups = store.MessageGroups.Where(g => g.UserType == UserGroupType.Teacher && pupilClass.TeacherIDs.Contains(g.PersonID))
                    .Select(g => Simple<MessageGroupSimpleModel>(store, g)).ToList(),
            }
        };
    }

    /// <summary>
    /// A conversation between one of the user's groups and another group, newest first, a page at a
    /// time (older than lastID when given).
    /// </summary>
    static IResult GroupMessages(HttpContext c, Store store, int groupID, int otherGroupID, int? lastID)
    {
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var own = store.MessageGroups.FirstOrDefault(x => (x.ID == groupID || x.ID == otherGroupID) && Owns(user, x));
            if (own == null)
            {
                return Results.NotFound();
            }
            var other = own.ID == groupID ? otherGroupID : groupID;
            return Json(store.Messages
                .Where(x => ((x.FromGroupID == own.ID && x.ToGroupID == other) || (x.FromGroupID == other && x.ToGroupID == own.ID)) && (lastID == null || x.ID < lastID))
                .OrderByDescending(x => x.ID).Take(PageSize)
                .Select(x => new UserMessageViewModel
                {
                    ID = x.ID,
                    Message = x.Removed ? null : x.Text,
                    CreatedDate = x.Date,
                    MessageStatus = Status(x.ToGroupID == own.ID, x.ReadBy, x.ToUserIDs, user),
                    IsReceived = x.ToGroupID == own.ID,
                    Sender = Person(store, x.FromGroupID),
                    MessageType = x.Type,
                    Files = x.Removed ? null : x.Files,
                    IsRemoved = x.Removed,
                    Reactions = Reactions(store, x.Reactions).Select(r => new MessageReactionModel { ReactionID = r.ReactionID, ReactionName = r.ReactionName, SelectedUsers = r.SelectedUsers }).ToList(),
                    ReplyMessage = store.Messages.Where(r => r.ID == x.ReplyToID && !r.Removed)
                        .Select(r => new MessageReplyModel { ID = r.ID, Message = r.Text, File = r.Files?.FirstOrDefault(), UserFrom = Person(store, r.FromGroupID) }).FirstOrDefault(),
                }).ToList());
        }
    }

    static IResult SendGroupMessage(HttpContext c, Store store, SendMessageFilesModel model, bool withFiles)
    {
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var from = store.MessageGroups.FirstOrDefault(x => x.ID == model?.MessageGroupFromID);
            var to = store.MessageGroups.FirstOrDefault(x => x.ID == model?.MessageGroupoToID);
            // Only to an addressee of the group, with text, or with files when files are sent.
            if (!Owns(user, from) || to == null || !Addressees(store, from).SelectMany(x => x.MessageGroups).Any(x => x.MessageGroupID == to.ID)
                || (withFiles ? model.Files?.Any() != true : string.IsNullOrWhiteSpace(model.Message)))
            {
                return Json(0);
            }
            var message = new MessageRecord
            {
                ID = store.Messages.Select(x => x.ID).DefaultIfEmpty().Max() + 1,
                FromGroupID = from.ID,
                ToGroupID = to.ID,
                FromUserID = user.ID,
                ToUserIDs = store.Users.Where(x => Owns(x, to)).Select(x => x.ID).ToList(),
                Text = model.Message,
                Date = DateTime.Now,
                Type = withFiles ? model.MessageType : MessageType.Text,
                Files = withFiles ? model.Files : null,
                ReplyToID = store.Messages.Any(x => x.ID == model.ReplyMessageID && (x.FromGroupID == from.ID || x.ToGroupID == from.ID)) ? model.ReplyMessageID : null,
            };
            store.Messages.Add(message);
            return Json(message.ID);
        }
    }

    static MessageRecord OwnMessage(HttpContext c, Store store, int? messageID, int? groupID)
    {
        var user = store.ActingUser(c);
        var message = store.Messages.FirstOrDefault(x => x.ID == messageID && x.FromGroupID == groupID && !x.Removed);
        return message != null && Owns(user, store.MessageGroups.FirstOrDefault(x => x.ID == groupID)) ? message : null;
    }

    #endregion

    #region Chats

    static List<MessageGroupUserModel> ChatUsers(Store store, ChatRecord chat)
    {
        // LastMessageID: the newest message the member has seen.
        return chat.MemberUserIDs.Select(id => new MessageGroupUserModel
        {
            FullName = UserName(store, id),
            LastMessageID = chat.Messages.Where(x => x.FromUserID == id || x.ReadBy.Contains(id)).Select(x => (int?)x.ID).Max(),
        }).ToList();
    }

    static IResult ChatMessages(HttpContext c, Store store, int chatID, int? lastID)
    {
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var chat = store.Chats.FirstOrDefault(x => x.ID == chatID && x.MemberUserIDs.Contains(user.ID));
            if (chat == null)
            {
                return Results.NotFound();
            }
            return Json(chat.Messages.Where(x => lastID == null || x.ID < lastID).OrderByDescending(x => x.ID).Take(PageSize).Select(x => new ChatMessageModel
            {
                ID = x.ID,
                UserID = x.FromUserID,
                UserFullName = UserName(store, x.FromUserID),
                Message = x.Removed ? null : x.Text,
                CreatedDate = x.Date,
                MessageStatus = Status(x.FromUserID != user.ID, x.ReadBy, chat.MemberUserIDs, user),
                IsReceived = x.FromUserID != user.ID,
                MessageType = x.Type,
                Files = x.Removed ? null : x.Files,
                IsRemoved = x.Removed,
                Reactions = Reactions(store, x.Reactions),
                ReplyMessage = chat.Messages.Where(r => r.ID == x.ReplyToID && !r.Removed)
                    .Select(r => new ChatMessageReplyModel { ID = r.ID, Message = r.Text, File = r.Files?.FirstOrDefault(), UserFrom = UserName(store, r.FromUserID) }).FirstOrDefault(),
            }).ToList());
        }
    }

    static IResult SendChatMessage(HttpContext c, Store store, SendChatMessageFilesModel model, bool withFiles)
    {
        lock (store.Sync)
        {
            var user = store.ActingUser(c);
            var chat = store.Chats.FirstOrDefault(x => x.ID == model?.ChatID && x.MemberUserIDs.Contains(user.ID));
            if (chat == null || (withFiles ? model.Files?.Any() != true : string.IsNullOrWhiteSpace(model.Message)))
            {
                return Json(0);
            }
            // Chat message ids are unique over all chats (a reaction names only the message).
            var message = new ChatMessageRecord
            {
                ID = store.Chats.SelectMany(x => x.Messages).Select(x => x.ID).DefaultIfEmpty().Max() + 1,
                FromUserID = user.ID,
                Text = model.Message,
                Date = DateTime.Now,
                Type = withFiles ? model.MessageType : MessageType.Text,
                Files = withFiles ? model.Files : null,
                ReplyToID = chat.Messages.Any(x => x.ID == model.ReplyMessageID) ? model.ReplyMessageID : null,
            };
            chat.Messages.Add(message);
            return Json(message.ID);
        }
    }

    static ChatMessageRecord OwnChatMessage(HttpContext c, Store store, int? chatID, int? messageID)
    {
        var user = store.ActingUser(c);
        return store.Chats.FirstOrDefault(x => x.ID == chatID && x.MemberUserIDs.Contains(user.ID))?.Messages
            .FirstOrDefault(x => x.ID == messageID && x.FromUserID == user.ID && !x.Removed);
    }

    #endregion

    #region Shared

    static string UserName(Store store, string userID)
    {
        var user = store.FindUser(userID);
        return user == null ? null : store.FullName(user);
    }

    /// <summary>
    /// A received message is read once the user has read it; a sent one once any addressee has.
    /// </summary>
    static MessageStatus Status(bool received, List<string> readBy, List<string> addressees, UserRecord user)
    {
        var read = received ? readBy.Contains(user.ID) : readBy.Any(x => x != user.ID && addressees.Contains(x));
        return read ? MessageStatus.Read : MessageStatus.Sent;
    }

    /// <summary>
    /// Every reaction there is, with the names of those who gave it.
    /// </summary>
    static List<ChatMessageReactionModel> Reactions(Store store, List<ReactionGivenRecord> given)
    {
        return store.Reactions.Select(r => new ChatMessageReactionModel
        {
            ReactionID = r.ID,
            ReactionName = r.Name,
            SelectedUsers = given.Where(x => x.Reaction == r.ID).Select(x => UserName(store, x.UserID)).ToList(),
        }).ToList();
    }

    /// <summary>
    /// One reaction a user per message: the same one again takes it back, another one replaces it.
    /// </summary>
    static List<MessageChangeReactionItemResultModel> ChangeReaction(Store store, List<ReactionGivenRecord> given, UserRecord user, int reaction)
    {
        var changes = new List<MessageChangeReactionItemResultModel>();
        var previous = given.FirstOrDefault(x => x.UserID == user.ID);
        if (previous != null)
        {
            given.Remove(previous);
            changes.Add(new MessageChangeReactionItemResultModel { Reaction = previous.Reaction, IsIncrement = false });
        }
        if (previous?.Reaction != reaction && store.Reactions.Any(x => x.ID == reaction))
        {
            given.Add(new ReactionGivenRecord { UserID = user.ID, Reaction = reaction });
            changes.Add(new MessageChangeReactionItemResultModel { Reaction = reaction, IsIncrement = true });
        }
        return changes;
    }

    #endregion
}

/// <summary>
/// A mailbox messages go from and to: a teacher's, a pupil's, or a parent's for one of its children
/// (PupilID). The accounts of that person read and write in it.
/// </summary>
public class MessageGroupRecord
{
    public int ID { get; set; }
    public UserGroupType UserType { get; set; }
    public int PersonID { get; set; }
    public int PupilID { get; set; }
}

public class MessageRecord
{
    public int ID { get; set; }
    public int FromGroupID { get; set; }
    public int ToGroupID { get; set; }
    public string FromUserID { get; set; }
    /// <summary>
    /// The accounts of the addressed group when the message was sent.
    /// </summary>
    public List<string> ToUserIDs { get; set; } = new();
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
    public MessageType Type { get; set; }
    public List<FileStorageModel> Files { get; set; }
    public int? ReplyToID { get; set; }
    public bool Removed { get; set; }
    public List<ReactionGivenRecord> Reactions { get; set; } = new();
}

public class ChatRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
    public string OwnerUserID { get; set; }
    public List<string> MemberUserIDs { get; set; } = new();
    public List<ChatMessageRecord> Messages { get; set; } = new();
}

public class ChatMessageRecord
{
    public int ID { get; set; }
    public string FromUserID { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
    public MessageType Type { get; set; }
    public List<FileStorageModel> Files { get; set; }
    public int? ReplyToID { get; set; }
    public bool Removed { get; set; }
    public List<ReactionGivenRecord> Reactions { get; set; } = new();
}

public class ReactionRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
}

public class ReactionGivenRecord
{
    public string UserID { get; set; }
    public int Reaction { get; set; }
}

public class BlobRecord
{
    public byte[] Content { get; set; }
    public string ContentType { get; set; }
}
