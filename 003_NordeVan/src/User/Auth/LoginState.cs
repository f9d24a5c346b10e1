/*
 * Internal enum listing loading stages of the login and main pages.
 */
namespace NordeVan.User.Auth
{
	enum LoginState { noPage, loginPageLoading, loginPageLoaded, mainPageLoading, mainPageLoaded }
}
