using System;
using Microsoft.Extensions.DependencyInjection;

namespace SchoolApp.Base.Helpers
{
	/// <summary>
	/// Gives code that cannot take constructor injection a way to resolve registered services.
	/// </summary>
	public static class ServiceHelper
	{
		public static IServiceProvider Services { get; private set; }

		/// <summary>
		/// Must run before any GetService call, otherwise Services is null and GetService throws.
		/// </summary>
		public static void Initialize(IServiceProvider serviceProvider)
		{
			Services = serviceProvider;
		}

		public static TService GetService<TService>()
		{
			//Using DependencyService.Get<T>() will result in a null exception being thrown. 
			//This is because DI is not initialized at the time DependencyService.Get<T>() is called.
			//Using ServiceHelper.GetService<T>() instead.
			return Services.GetService<TService>();
		}
}
}
