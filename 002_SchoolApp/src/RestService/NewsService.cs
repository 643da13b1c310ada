/*
 * Client-side proxy for news under api/News: GetNewsList reads the list with Get and no
 * parameters, and SendClassNews posts a NewsSendModel as the body with Post, returning a bool
 * wrapped in ExchangeResult.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;

namespace SchoolApp.RestService
{
    public class NewsService : INewsService
    {

        private readonly IRestServiceClient _ExchangeService;

        private string GetBaseResource()
        {
            return "api/News";
        }

        public NewsService(IRestServiceClient exchangeService)
        {
            _ExchangeService = exchangeService;
        }

        public async Task<ExchangeResult<List<NewsViewModel>>> GetNewsList()
        {
            return await _ExchangeService.Get<List<NewsViewModel>>($"{GetBaseResource()}/GetNewsList", new { });
        }

        public async Task<ExchangeResult<bool>> SendClassNews(NewsSendModel model)
        {
            // The model is passed through untouched; nothing here checks its contents.
            return await _ExchangeService.Post<bool>($"{GetBaseResource()}/SendClassNews", model);
        }



    }
}
