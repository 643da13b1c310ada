/*
 * Wraps the api/UserTask endpoints for reading the task person list and a user's task list, and
 * for posting comments and status changes. Reads go through CacheManager.GetCacheThenServiceValue,
 * keyed by service, method and, for task lists, the userID, with resultMethod as the callback for
 * the values it delivers. Writes post to the server and, only when the response Content is true,
 * patch each cached task list for that user so it matches without a refetch. Failures while
 * patching are sent to Sentry and swallowed, so the server result still returns.
 */
using System.Reactive.Linq;
using SchoolApp.Base.RestService;
using SchoolApp.Synchronization;
using SchoolApp.Shared.Models;
using System.Reactive.Subjects;
using System.Reactive;
using System.Threading.Tasks;
using SchoolApp.Resx;
using Akavache;
using System.Data;

namespace SchoolApp.RestService;

public class UserTaskService : IUserTaskService
{
		private readonly IRestServiceClient _ExchangeService;

		private string GetBaseResource()
		{
			return $"api/UserTask";
		}

		public UserTaskService(IRestServiceClient exchangeService)
		{
				_ExchangeService = exchangeService;
		}

		public async System.Threading.Tasks.Task GetUserTaskPersonList(Action<UserTaskPersonListModel> resultMethod)
		{
				await CacheManager.Instance.GetCacheThenServiceValue
				(
						"UserTaskService|GetUserTaskPersonList",
						async () =>
						{
								return await GetUserTaskPersonListAsync();
						},
						resultMethod,
						true
				);
		}

		public async System.Threading.Tasks.Task GetUserTaskList(string userID, Action<UserTaskListModel> resultMethod)
		{
				// This key format must stay in step with the EndsWith filters in
				// AddCommentListCache and ChangeStatusListCache, or cached lists stop being
				// patched after writes.
				await CacheManager.Instance.GetCacheThenServiceValue
				(
						$"UserTaskService|GetUserTaskList|{userID}",
						async () =>
						{
								return await GetUserTaskListAsync(userID);
						},
						resultMethod,
						true
				);
		}

		public async System.Threading.Tasks.Task<ExchangeResult<bool>> AddComment(string userID, string userFullName, UserTaskAddCommentModel model)
		{
				// Writes pass InternetConnectionPage while reads pass ConnectionMessage, so a
				// missing connection is handled differently for each.
				var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/AddComment", model, ConnectionMissingAction.InternetConnectionPage);
				// A null result or null Content counts as failure and leaves the cache untouched,
				// so the cache only gains changes the server accepted.
				if (result?.Content ?? false)
				{
						await AddCommentListCache(userID, userFullName, model);
				}
				return result;
		}

		public async Task<ExchangeResult<bool>> ChangeStatus(string userID, UserTaskChangeStatusModel model)
		{
				var result = await _ExchangeService.Post<bool>(GetBaseResource() + "/ChangeStatus", model, ConnectionMissingAction.InternetConnectionPage);
				if (result?.Content ?? false)
				{
						await ChangeStatusListCache(userID, model);
				}
				return result;
		}

		private async Task<ExchangeResult<UserTaskPersonListModel>> GetUserTaskPersonListAsync()
		{
				return await _ExchangeService.Get<UserTaskPersonListModel>
				(
						GetBaseResource() + "/GetUserTaskPersonList",
						new
						{
						},
						ConnectionMissingAction.ConnectionMessage
				);
		}

		private async Task<ExchangeResult<UserTaskListModel>> GetUserTaskListAsync(string userID)
		{
				var result = await _ExchangeService.Get<UserTaskListModel>
				(
						GetBaseResource() + "/GetUserTaskList",
						new
						{
								userID = userID,
						},
						ConnectionMissingAction.ConnectionMessage
				);
				return result;
		}

		private async System.Threading.Tasks.Task AddCommentListCache(string userID, string userFullName, UserTaskAddCommentModel model)
		{
				try
				{
						var cache = CacheManager.Instance.Cache.Value;

						// Every cache key is scanned, and keys are matched by suffix, so any
						// stored key ending in this user's list key is patched.
						var allKeys = await cache.GetAllKeys();

						// EndsWith, not Contains: a userID that is a prefix of another (e.g. "12"
						// vs "123") does not match that user's cached list.
						List<string> cachKeys = allKeys.Where(x => x.EndsWith($"UserTaskService|GetUserTaskList|{userID}")).ToList();
						foreach (var cachKey in cachKeys)
						{
								var currentCache = await cache.GetObject<UserTaskListModel>(cachKey);

								bool isKeySave = false;

								if (currentCache?.UserTasks != null)
								{
										// Only the first task with the matching ID is changed;
										// tasks missing from a cached list leave that entry as it
										// is.
										var findUserTask = currentCache.UserTasks.Where(x => x.ID == model.UserTaskID).FirstOrDefault();
										if (findUserTask != null)
										{
												var newUserTaskComment = new UserTaskCommentModel()
												{
														ID = model.UserTaskID,
														Text = model.Text,
														CreatedDate = DateTime.Now,
														UserID = userID,
														UserFullName = userFullName
												};
												// Cached tasks can lack a comment list, so one is
												// created before the first added comment.
												if (findUserTask.UserTaskComments == null)
														findUserTask.UserTaskComments = new List<UserTaskCommentModel>();

												findUserTask.UserTaskComments.Add(newUserTaskComment);

												isKeySave = true;
										}									
								}

								// Only entries that were changed are written back; entries without
								// the task are not rewritten.
								if (isKeySave)
										await cache.InsertObject(cachKey, currentCache);
						}
				}
				catch (Exception ex)
				{
						// The exception is logged, not rethrown, so AddComment still returns the
						// successful server result even if the cache is left stale.
						Sentry.SentrySdk.CaptureException(ex);
				}
				return;
		}

		private async Task ChangeStatusListCache(string userID, UserTaskChangeStatusModel model)
		{
				try
				{
						var cache = CacheManager.Instance.Cache.Value;

						var allKeys = await cache.GetAllKeys();

						List<string> cachKeys = allKeys.Where(x => x.EndsWith($"UserTaskService|GetUserTaskList|{userID}")).ToList();
						foreach (var cachKey in cachKeys)
						{
								var currentCache = await cache.GetObject<UserTaskListModel>(cachKey);

								bool isKeySave = false;

								if (currentCache?.UserTasks != null)
								{
										var findUserTask = currentCache.UserTasks.Where(x => x.ID == model.UserTaskID).FirstOrDefault();
										if (findUserTask != null)
										{
												// A task set to Completed is dropped from the cached
												// list, for example a list of three tasks becomes
												// two, while any other status is updated in place.
												if (model.NewStatus == MobileUserTaskStatus.Completed)
												{
														currentCache.UserTasks.Remove(findUserTask);
												}
												else
												{
														findUserTask.Status = model.NewStatus;
												}
												
												isKeySave = true;
										}
								}

								if (isKeySave)
										await cache.InsertObject(cachKey, currentCache);
						}
				}
				catch (Exception ex)
				{
						// As in AddCommentListCache, errors are logged and swallowed so
						// ChangeStatus still returns the server result.
						Sentry.SentrySdk.CaptureException(ex);
				}
				return ;
		}
}
