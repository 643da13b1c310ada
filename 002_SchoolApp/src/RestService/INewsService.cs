/*
 * News contract: fetch the news list, or send class news and get back a bool result.
 */
using SchoolApp.Base.RestService;
using SchoolApp.Shared.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SchoolApp.RestService
{
    public interface INewsService
    {
        Task<ExchangeResult<List<NewsViewModel>>> GetNewsList();

        Task<ExchangeResult<bool>> SendClassNews(NewsSendModel model);
    }
}
