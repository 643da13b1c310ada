// Stand-in for the school web API the app calls: news, the class wall and the class.
// The records below are this area's part of the server's data (Store), read from seed.json and
// seed.news.json; Map adds the area's endpoints, and the class wall page the app's web view opens.
using System.Net;
using SchoolApp.Shared.Helpers;
using SchoolApp.Shared.Models;
using static SchoolServer.Api;

namespace SchoolServer;

public partial class Store
{
    public List<NewsRecord> News { get; set; } = new();
    public List<ClassMessageRecord> ClassMessages { get; set; } = new();
    /// <summary>
    /// The reactions a class wall post offers (the name is the icon the app shows).
    /// </summary>
    public List<ClassMessageReactionRecord> ClassMessageReactions { get; set; } = new();

    public bool HasRight(UserRecord user, Right right) =>
        Roles.FirstOrDefault(x => x.UserType == user.UserType)?.Rights.Contains(right) == true;
}

public static class NewsApi
{
    /// <summary>
    /// A class wall page holds this many posts; the app asks for the next page while it gets full ones.
    /// </summary>
    const int PageSize = 20;

    public static void Map(WebApplication app, Store store)
    {
        #region News

        // News to the whole school, or to a class of the user for the kind of user it is meant for;
        // its author sees it too.
        bool Sees(UserRecord user, NewsRecord news) =>
            news.FromUserID == user.ID
            || (!news.ClassIDs.Any() || news.ClassIDs.Intersect(store.ClassIDsOf(user)).Any())
            && user.UserType switch
            {
                UserGroupType.Parent => news.IsForParents != false,
                UserGroupType.Pupil => news.IsForPupils != false,
                UserGroupType.Teacher => news.IsForTeachers != false,
                _ => true,
            };

        NewsRecord FindNews(UserRecord user, int id) => store.News.FirstOrDefault(x => x.ID == id && Sees(user, x));

        app.MapGet("api/News/GetNewsList", (HttpContext c, bool getLast) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var news = store.News.Where(x => Sees(user, x)).OrderByDescending(x => x.Date).ToList();
                // The last ones are the newest few (the home widget).
                return Json((getLast ? news.Take(5) : news).Select(x => new NewsViewModel
                {
                    ID = x.ID,
                    Title = x.Title,
                    Message = x.Text,
                    CreatedDate = x.Date,
                    Images = x.Images.Select(i => i.StorageURL).ToList(),
                    ImageList = x.Images,
                    FileList = x.Files,
                    HasReaction = x.Reactions.ContainsKey(user.ID),
                    UserID = x.FromUserID,
                    IsReceived = x.ReadBy.Contains(user.ID),
                    IsFixed = x.IsFixed,
                }).ToList());
            }
        }).RequireAuthorization();

        app.MapPost("api/News/MarkAllAsSeen", (HttpContext c) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                foreach (var news in store.News.Where(x => Sees(user, x) && !x.ReadBy.Contains(user.ID)))
                {
                    news.ReadBy.Add(user.ID);
                }
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/News/ChangeStatus", (HttpContext c, int newsId) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var news = FindNews(user, newsId);
                if (news != null && !news.ReadBy.Contains(user.ID))
                {
                    news.ReadBy.Add(user.ID);
                }
                return Json(news != null);
            }
        }).RequireAuthorization();

        // One reaction per user and news item.
        app.MapPost("api/News/AddReaction", (HttpContext c, int newsId, NewsReaction reaction) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var news = FindNews(user, newsId);
                return Json(news != null && news.Reactions.TryAdd(user.ID, reaction));
            }
        }).RequireAuthorization();

        app.MapPost("api/News/AddClassNews", async (HttpContext c) =>
        {
            var model = await Body<NewsSendModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                if (!store.HasRight(user, Right.NewsSend) || model == null || user.UserType != UserGroupType.Teacher || !store.ClassIDsOf(user).Contains(model.ClassID))
                {
                    return Results.StatusCode(403);
                }
                if (string.IsNullOrWhiteSpace(model.Title) || string.IsNullOrWhiteSpace(model.Message))
                {
                    return Results.BadRequest("The title and the message cannot be blank.");
                }

                var news = new NewsRecord
                {
                    ID = store.News.Select(x => x.ID).DefaultIfEmpty().Max() + 1,
                    Title = model.Title.Trim(),
                    Text = model.Message.Trim(),
                    Date = DateTime.Now,
                    ClassIDs = new List<int> { model.ClassID },
                    FromUserID = user.ID,
                    IsForParents = model.IsForParents,
                    IsForPupils = model.IsForPupils,
                    IsForTeachers = model.IsForTeachers,
                    RelevantDate = model.RelevantDate,
                    Files = model.Files ?? new(),
                    Images = model.Attachments ?? new(),
                };
                store.News.Add(news);
                return Json(new NewsSendResponseModel { ID = news.ID });
            }
        }).RequireAuthorization();

        #endregion

        #region The class and its pupils

        // The classes of the user, each with the user's own pupils in it, or with all its pupils.
        app.MapGet("api/Pupil/GetAllByUser", (HttpContext c, bool includeAllPupil, ClassPupilGetType type) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var own = store.PupilsOf(user);
                return Json(store.Classes.Where(x => store.ClassIDsOf(user).Contains(x.ID)).Select(x => new ClassPupilModel
                {
                    ClassID = x.ID,
                    Name = x.Name,
                    PupilList = store.Pupils.Where(p => p.ClassID == x.ID && (includeAllPupil || own.Contains(p))).Select(p => new PupilModel
                    {
                        ID = p.ID,
                        PersonCode = p.PersonCode,
                        FullName = p.FullName,
                        FirstName = p.FullName.Split(' ')[0],
                        LastName = p.FullName.Split(' ').Last(),
                        ClassID = p.ClassID,
                        Parents = p.ParentIDs,
                    }).ToList(),
                }).ToList());
            }
        }).RequireAuthorization();

        #endregion

        #region The class wall

        ClassRecord WallClass(UserRecord user, int classID) =>
            store.ClassIDsOf(user).Contains(classID) ? store.Classes.FirstOrDefault(x => x.ID == classID) : null;

        // Posts not yet published are seen by the class's teachers only.
        IEnumerable<ClassMessageRecord> Wall(UserRecord user, int classID) =>
            store.ClassMessages.Where(x => x.ClassID == classID && (x.Published || user.UserType == UserGroupType.Teacher))
                .OrderByDescending(x => x.Date);

        ClassMessageViewModel Post(UserRecord user, ClassMessageRecord x) => new ClassMessageViewModel
        {
            ID = x.ID,
            Message = x.Text,
            Header = x.Header,
            CreatedDate = x.Date,
            IsEditable = x.FromUserID == user.ID,
            IsLesson = x.IsLesson,
            Sender = store.FindUser(x.FromUserID) is { } sender ? store.FullName(sender) : null,
            Status = x.Published ? ClassMessageStatus.Published : ClassMessageStatus.NotPublished,
            Photos = x.Photos,
            Videos = x.Videos,
            Files = x.Files,
            Reactions = store.ClassMessageReactions.Select(r => new ClassMessageReactionModel
            {
                ReactionID = r.ID,
                ReactionName = r.Name,
                SelectedUsers = x.Reactions.Where(u => u.Value == r.ID).Select(u => store.FindUser(u.Key) is { } who ? store.FullName(who) : u.Key).ToList(),
            }).ToList(),
        };

        IResult WallPage(HttpContext c, int classID, long? beforeTicks)
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                if (WallClass(user, classID) == null)
                {
                    return Results.StatusCode(403);
                }
                return Json(new ClassMessageData
                {
                    Messages = Wall(user, classID).Where(x => beforeTicks == null || x.Date.Ticks < beforeTicks).Take(PageSize).Select(x => Post(user, x)).ToList(),
                });
            }
        }

        app.MapGet("api/ClassMessage/GetClassMessages", (HttpContext c, int classID) => WallPage(c, classID, null)).RequireAuthorization();

        app.MapGet("api/ClassMessage/GetAdditionalClassMessages", (HttpContext c, int classId, long lastTicks) => WallPage(c, classId, lastTicks)).RequireAuthorization();

        // Every post of the class up to the time given counts as read.
        app.MapPost("api/ClassMessage/ChangeStatus", (HttpContext c, int classId, long timestamp) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                if (WallClass(user, classId) == null)
                {
                    return Json(false);
                }
                foreach (var post in Wall(user, classId).Where(x => x.Date.Ticks <= timestamp && !x.ReadBy.Contains(user.ID)))
                {
                    post.ReadBy.Add(user.ID);
                }
                return Json(true);
            }
        }).RequireAuthorization();

        // A post of the user's classes, as the user sees it.
        ClassMessageRecord FindPost(UserRecord user, int id) =>
            store.ClassMessages.FirstOrDefault(x => x.ID == id && WallClass(user, x.ClassID) != null && Wall(user, x.ClassID).Contains(x));

        // One reaction per user: the same one again takes it back, another one replaces it.
        app.MapPost("api/ClassMessage/ChangeReaction", async (HttpContext c) =>
        {
            var model = await Body<ClassMessageChangeReactionModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var post = model == null ? null : FindPost(user, model.MessageID);
                if (post == null || !store.ClassMessageReactions.Any(x => x.ID == model.Reaction))
                {
                    return Results.StatusCode(403);
                }
                var changes = new List<ClassMessageChangeReactionItemResultModel>();
                if (post.Reactions.Remove(user.ID, out var old))
                {
                    changes.Add(new ClassMessageChangeReactionItemResultModel { Reaction = old, IsIncrement = false });
                }
                if (old != model.Reaction)
                {
                    post.Reactions[user.ID] = model.Reaction;
                    changes.Add(new ClassMessageChangeReactionItemResultModel { Reaction = model.Reaction, IsIncrement = true });
                }
                return Json(new ClassMessageChangeReactionResultModel { ChangeReactions = changes });
            }
        }).RequireAuthorization();

        // A teacher with the right writes a post on the wall of a class it teaches; it stays
        // unpublished until PublishMessage.
        app.MapPost("api/ClassMessage/CreateMessage", async (HttpContext c) =>
        {
            var model = await Body<ClassMessageEditModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                if (model == null || user.UserType != UserGroupType.Teacher || !store.HasRight(user, Right.ClassWallEdit) || WallClass(user, model.ClassID) == null)
                {
                    return Results.StatusCode(403);
                }
                if (string.IsNullOrWhiteSpace(model.Message))
                {
                    return Results.BadRequest("The message cannot be blank.");
                }
                var post = new ClassMessageRecord
                {
                    ID = store.ClassMessages.Select(x => x.ID).DefaultIfEmpty().Max() + 1,
                    ClassID = model.ClassID,
                    FromUserID = user.ID,
                    Text = model.Message,
                    Date = DateTime.Now,
                    Photos = model.Photos ?? new(),
                    Videos = model.Videos ?? new(),
                    Files = model.Files ?? new(),
                };
                store.ClassMessages.Add(post);
                return Json(post.ID);
            }
        }).RequireAuthorization();

        // Only the author edits a post, and only the parts the model marks as changed.
        app.MapPost("api/ClassMessage/EditMessage", async (HttpContext c) =>
        {
            var model = await Body<ClassMessageEditModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var post = model == null ? null : FindPost(user, model.ID);
                if (post == null || post.FromUserID != user.ID || model.IsMessageChanged && string.IsNullOrWhiteSpace(model.Message))
                {
                    return Json(false);
                }
                if (model.IsMessageChanged) post.Text = model.Message;
                if (model.IsPhotoChanged) post.Photos = model.Photos ?? new();
                if (model.IsVideoChanged) post.Videos = model.Videos ?? new();
                if (model.IsFileChanged) post.Files = model.Files ?? new();
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/ClassMessage/PublishMessage", async (HttpContext c) =>
        {
            var model = await Body<ClassMessagePublishModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var post = model == null ? null : FindPost(user, model.ID);
                if (post == null || post.FromUserID != user.ID)
                {
                    return Json(false);
                }
                // No push service is here: the post is published and the wish to notify is kept.
                post.Published = true;
                post.PushSent = model.SendPush;
                return Json(true);
            }
        }).RequireAuthorization();

        app.MapPost("api/ClassMessage/DeleteMessage", async (HttpContext c) =>
        {
            var model = await Body<ClassMessageDeleteModel>(c.Request);
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var post = model == null ? null : FindPost(user, model.ID);
                return Json(post != null && user.UserType == UserGroupType.Teacher && store.HasRight(user, Right.ClassWallDelete) && store.ClassMessages.Remove(post));
            }
        }).RequireAuthorization();

        // The class wall as a web page (ClassWallWebPage loads it with the sign-in cookie).
        app.MapGet("ClassWall", (HttpContext c, int classID) =>
        {
            lock (store.Sync)
            {
                var user = store.ActingUser(c);
                var wallClass = WallClass(user, classID);
                if (wallClass == null)
                {
                    return Results.StatusCode(403);
                }
                var posts = Wall(user, classID).Select(x => $"<article><b>{WebUtility.HtmlEncode(store.FindUser(x.FromUserID) is { } u ? store.FullName(u) : "")}</b> {x.Date:dd.MM.yyyy HH:mm}<p>{WebUtility.HtmlEncode(x.Text)}</p></article>");
                return Results.Content($"<!DOCTYPE html><html><body><h1>{WebUtility.HtmlEncode(wallClass.Name)}</h1>{string.Concat(posts)}</body></html>", "text/html");
            }
        }).RequireAuthorization();

        #endregion
    }
}

public class NewsRecord
{
    public int ID { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    /// <summary>
    /// Empty for news to the whole school.
    /// </summary>
    public List<int> ClassIDs { get; set; } = new();
    public List<string> ReadBy { get; set; } = new();
    /// <summary>
    /// The teacher who sent class news; empty for the school's news.
    /// </summary>
    public string FromUserID { get; set; }
    /// <summary>
    /// Pinned public information, shown apart from the news.
    /// </summary>
    public bool IsFixed { get; set; }
    /// <summary>
    /// Who class news is for; not set means everyone.
    /// </summary>
    public bool? IsForParents { get; set; }
    public bool? IsForPupils { get; set; }
    public bool? IsForTeachers { get; set; }
    public DateTime? RelevantDate { get; set; }
    public List<FileStorageModel> Images { get; set; } = new();
    public List<FileStorageModel> Files { get; set; } = new();
    /// <summary>
    /// The reaction of each user (by user ID).
    /// </summary>
    public Dictionary<string, NewsReaction> Reactions { get; set; } = new();
}

public class ClassMessageRecord
{
    public int ID { get; set; }
    public int ClassID { get; set; }
    public string FromUserID { get; set; }
    public string Header { get; set; }
    public string Text { get; set; }
    public DateTime Date { get; set; }
    public List<string> ReadBy { get; set; } = new();
    public bool Published { get; set; }
    public bool PushSent { get; set; }
    public bool IsLesson { get; set; }
    public List<FileStorageModel> Photos { get; set; } = new();
    public List<FileStorageModel> Videos { get; set; } = new();
    public List<FileStorageModel> Files { get; set; } = new();
    /// <summary>
    /// The reaction (ClassMessageReactionRecord.ID) of each user (by user ID).
    /// </summary>
    public Dictionary<string, int> Reactions { get; set; } = new();
}

public class ClassMessageReactionRecord
{
    public int ID { get; set; }
    public string Name { get; set; }
}
