/*
 * Contract for a login window that can open, close or hide.
 */
namespace NordeVan.User.Auth
{
	public interface ILoginForm
	{
		bool OpenLoginForm();
		void CloseLoginForm(bool clearCookie = false);
		void Hide();
	}
}
