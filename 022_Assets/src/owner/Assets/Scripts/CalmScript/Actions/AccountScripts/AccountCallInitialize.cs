/*
 * Script node that takes an Account from its input port, calls its Initialize, and then marks
 * itself done.
 */
using CalmScript;
using UnityEngine;
using ApplicationUI;

/// <summary>
/// Calls the Initialize in Account.
/// </summary>
[ScriptNodeAttribute("Actions/Account/Account Initialize", "Calls the Initialize in Account.")]
public sealed class AccountCallInitialize : ScriptAction
{
	#region Input Ports

	[ScriptPortAttribute("account", "The Account.")]
	InputPort<Account> account = new InputPort<Account>();	// The Account.

	#endregion Input Ports

	#region Overrides

	protected override void OnExecuted()
	{
		Account account = this.account.GetValue();
		// A null account is skipped without logging, and the node still completes so the script
		// goes on.
		if (account != null)
		{
			account.Initialize();
		}
		SetAsDone();
	}

	#endregion Overrides
}
