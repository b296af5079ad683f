/*
 * Drives a login and registration form. The two buttons become clickable only once the username
 * and password reach configured minimum lengths, and pressing either one locks all inputs while a
 * server request runs. A successful login goes on to request the profile, loads it into
 * DatabaseManager, stores the typed credentials, marks the player logged in, saves and opens the
 * main menu. A successful registration stores the credentials and saves without fetching a
 * profile. The process flag blocks a second request until a callback clears it, and both Show
 * overloads log in automatically when saved credentials exist.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PolicePatrol2.Core.Server;
#pragma warning disable 0649
namespace PolicePatrol2.UI
{
	public class LoginRegisterPageController : MonoBehaviourUI<LoginRegisterPageController>
	{
		[Space(5)]
		[SerializeField]
        int				usernameMinLength = 3;	
		[SerializeField]
        int passwordMinLength = 8;		
		[SerializeField]
		InputField		usernameInput;
		[SerializeField]
		Animator		usernameHelp;
		[SerializeField]
		InputField		passwordInput;
		[SerializeField]
		Animator		passwordHelp;
		[SerializeField]
		InputField		inviteCodeInput;		
		[SerializeField]
		Animator		inviteCodeHelp;
		[SerializeField]
		[Space(5)]
		Button			registerBtn;
		[SerializeField]
		Button			loginBtn;
		[SerializeField]
		string			defaultMessage;
		[SerializeField]
		string			loginingMessage;
		[SerializeField]
		string			loginErrorMessage;
		[SerializeField]
		string			existingAccount;		
		[SerializeField]
		string			registeringMessage;
		[SerializeField]
		string			registeringError;
		[SerializeField]
		Text			messageTxt;

		/// <summary>
		/// Set by Login and Resgister, and cleared only on the paths that unlock the inputs again.
		/// While it is true, further submissions are ignored.
		/// </summary>
		bool			process;
        /// <summary>
        /// Cleared by the first Hide, so the free-turn check runs at most once for this controller
        /// instance.
        /// </summary>
        bool 			showWheelOfFortune = true;
		/// <summary>
		/// Set by Show(bool). When true, the next Hide calls ApplyBack once and resets the flag.
		/// </summary>
		bool			backInHiding = false;

		protected override void Awake()
		{
			base.Awake();
			
			// Sets the starting state from whatever text the fields already hold. Each listener
			// then reads its own field's new value from the callback argument and the other
			// field's text directly.
			registerBtn.interactable = loginBtn.interactable = usernameInput.text.Length >= usernameMinLength && passwordInput.text.Length >= passwordMinLength;
    		usernameInput.onValueChanged.AddListener((value) => { registerBtn.interactable = loginBtn.interactable = usernameMinLength <= value.Length && passwordMinLength <= passwordInput.text.Length;});
    		passwordInput.onValueChanged.AddListener((value) => { registerBtn.interactable = loginBtn.interactable = passwordMinLength <= value.Length && usernameMinLength <= usernameInput.text.Length;});
		}
		public void Show(bool backInHiding)
		{
			base.Show();
			this.backInHiding = backInHiding;
				// Cleared here so the automatic Login below is not refused by an earlier attempt
				// that never finished.
				process = false;
				// Logs in automatically only when both the saved username and the saved password
				// are non-empty.
				if (!string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.username) && !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.password))
				{
					usernameInput.text = DatabaseManager.Instance.ProfileData.username;
					passwordInput.text = DatabaseManager.Instance.ProfileData.password; 
					Login();
				}
		}
		public override void Show()
		{
			base.Show();
			messageTxt.color = Color.white;

			if (!string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.username) && !string.IsNullOrEmpty(DatabaseManager.Instance.ProfileData.password))
			{
				usernameInput.text = DatabaseManager.Instance.ProfileData.username;
				passwordInput.text = DatabaseManager.Instance.ProfileData.password; 
				Login();
			}
		}
		public  override void Hide()
		{
            base.Hide();

            // Assigning the text fires onValueChanged, and the listeners from Awake then disable
            // both buttons for the emptied fields.
            usernameInput.text = passwordInput.text = "";

			if (backInHiding)
			{
				backInHiding = false;
				BackEventManager.Instance.ApplyBack();
			}
			
			if (showWheelOfFortune)
			{	
				// The popup appears only when a free turn exists, but the flag is cleared either
				// way.
				if (WheelOfFortunePopUpController.Instance.HaveFreeTurn)
					WheelOfFortunePopUpController.Instance.Show();
				showWheelOfFortune = false;
			}
		}
		public void CheckAllowActivateBtn()
		{
			registerBtn.interactable = loginBtn.interactable = usernameInput.text.Length >= usernameMinLength && passwordInput.text.Length >= passwordMinLength;
		}
		public void Login()
		{
			if (process)
				return;

				// Everything stays locked on success, because Hide follows. Only the failure
				// branches in LoginFeedback and DataLoadedFeedback unlock it again.
				usernameInput.interactable = passwordInput.interactable = registerBtn.interactable = loginBtn.interactable = false;
				process = true;
				messageTxt.text = loginingMessage;
				messageTxt.color = Color.green;
			ServerManager.Instance.CommandLoginUser(usernameInput.text, passwordInput.text, LoginFeedback);

		}
		// login feedback
		private void LoginFeedback(ServerCallback callBack)
		{
			print("callBack.message" + callBack.msg);
			// On success the chain continues with the profile request, and process stays true
			// until that callback finishes.
			if (!callBack.success )
			{
				messageTxt.text = PersianTextFixHelper.GetStringFixed(callBack.msg, 5);
				messageTxt.color = Color.red;
				
					process = false;
					usernameInput.interactable = passwordInput.interactable = registerBtn.interactable = loginBtn.interactable = true;
				return;
			}
			ServerManager.Instance.CommandGetProfile( DataLoadedFeedback );
		}
		// Profile daat feedback
		private void DataLoadedFeedback(ServerCallback<ProfileDataClass> callback)
		{

			if (callback.success)
			{
				// The credentials are assigned after LoadOnline, so they are set on the profile as
				// it stands after the load, and Save then persists them.
				DatabaseManager.Instance.LoadOnline( callback.data );
				// save username & password
        		DatabaseManager.Instance.ProfileData.username = usernameInput.text;
        		DatabaseManager.Instance.ProfileData.password = passwordInput.text;
        		// ditermine player logined
        		DatabaseManager.Instance.ProfileData.ApplyLogined();

				DatabaseManager.Instance.Save();
				
				ProfilePageController.Instance.Hide();
				UIManager.ChangePage = PagesEnum.MainMenu;
				Hide();
				
				return;
			}
			
			// A failed profile load shows the configured loginErrorMessage rather than any server
			// text.
			messageTxt.text = PersianTextFixHelper.GetStringFixed(loginErrorMessage, 5);
			messageTxt.color = Color.red;
					
					process = false;
					usernameInput.interactable = passwordInput.interactable = registerBtn.interactable = loginBtn.interactable = true;	
		}
		public void Resgister()
		{
			if (process)
				return;
			
				usernameInput.interactable = passwordInput.interactable = registerBtn.interactable = loginBtn.interactable = false;
				process = true;
				messageTxt.text = registeringMessage;
				messageTxt.color = Color.green;

			ServerManager.Instance.CommandRegisterNewUser(usernameInput.text, passwordInput.text, RegisterFeedback);
		}
		
		private void RegisterFeedback(ServerCallback callBack)
		{
			// Unlike login, registration unlocks the form before looking at the result, so both
			// branches leave it editable.
			process = false;
				usernameInput.interactable = passwordInput.interactable = registerBtn.interactable = loginBtn.interactable = true;
			if (!callBack.success  )
			{
				messageTxt.text = PersianTextFixHelper.GetStringFixed(callBack.msg, 5);
				messageTxt.color = Color.red;

				return;
			}

			// save username & password
        	DatabaseManager.Instance.ProfileData.username = usernameInput.text;
        	DatabaseManager.Instance.ProfileData.password = passwordInput.text;
        	DatabaseManager.Instance.Save();
			
			// When the previous page was RegisterLogin, this navigates to the main menu. Otherwise
			// only this panel hides. Continue applies the same rule.
			if (UIManager.LastPage == PagesEnum.RegisterLogin)
				UIManager.ChangePage = PagesEnum.MainMenu;
			else
				Hide();
				
			// determine as logined
        	DatabaseManager.Instance.ProfileData.ApplyLogined();
		}
		
		public void Continue()
		{
			if (UIManager.LastPage == PagesEnum.RegisterLogin)
				UIManager.ChangePage = PagesEnum.MainMenu;
			else
				Hide();
		}
		public void LoginCancel()
		{
			// Cancelling closes the profile page as well, then goes to the main menu.
			ProfilePageController.Instance.Hide();
			UIManager.ChangePage = PagesEnum.MainMenu;
			Hide();
		}
    }
}
