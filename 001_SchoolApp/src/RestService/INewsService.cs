/*
 * News calls: the list arrives through a callback, and sending, status and reaction calls return
 * ExchangeResult tasks.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface INewsService
    {
        Task GetNewsList(bool alwaysFetchNew, Action<List<NewsViewModel>> resultMethod, bool getLast = false);
        Task<ExchangeResult<NewsSendResponseModel>> AddClassNews(NewsSendModel model);
        Task<ExchangeResult<bool>> ChangeStatus(int newsId);
        Task<ExchangeResult<bool>> AddReaction(int newsId, NewsReaction reaction);
        /// <summary>
        /// Needs no id, unlike the per-news ChangeStatus.
        /// </summary>
        Task<ExchangeResult<bool>> MarkAllAsSeen();
    }
}
