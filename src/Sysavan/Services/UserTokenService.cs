/*
 * Holds the OAuth tokens in one persisted record loaded at construction. If no record is stored,
 * the tokens are seeded from PlayerPrefs strings, stamped with server time and an expire duration
 * of 1, so later Set calls update instead of inserting.
 */
using System;
using System.Linq;
using Sysavan.DataAccess;
using Sysavan.Domain;
using Sysavan.Services.Infrastructure;

namespace Sysavan.Services
{
	public class UserTokenService : IUserTokenService
	{
		#region fields

		private readonly IRepository _repository;

		#endregion

		public OAuthTokens tokens { get; set; }

		public UserTokenService(IRepository repository)
		{
			_repository = repository;
			tokens = _repository.GetAll<OAuthTokens>().FirstOrDefault();
			if (tokens == null)
				Set(UnityEngine.PlayerPrefs.GetString("AccessToken"), UnityEngine.PlayerPrefs.GetString("RefreshToken"), ServerTime.now, 1);
		}

		public void InvalidateAccessToken()
		{
			// Only the access token is cleared; the refresh token stays stored.
			tokens.accessToken = null;
			_repository.Update(tokens);
		}

		public void Set(string accessToken, string refreshToken, DateTime currentTime, int expireDuration)
		{
			if (tokens == null)
			{
				tokens = new OAuthTokens(accessToken, refreshToken, currentTime, expireDuration);
				_repository.Insert(tokens);
			}
			else
			{
				tokens.Set(accessToken, refreshToken, currentTime, expireDuration);
				_repository.Update(tokens);
			}
		}
	}
}
