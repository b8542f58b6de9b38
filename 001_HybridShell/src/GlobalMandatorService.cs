namespace HybridShell
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.CSharp.RuntimeBinder;
	using Renbevia.Core;
	using Renbevia.LegacyInfrastructure;
	using Renbevia.ModuleBase;
	using Renbevia.ModuleBase.Controls;
	using Renbevia.ModuleCore;
	using Renbevia.ShellInfrastructure;
	using Renbevia.ShellInfrastructure.Resources;
	using Renbevia.Win32;
	using CacheLegacyCalls = HybridShell.Resources.CacheLegacyCalls;
	using ExceptionTexts = HybridShell.Resources.ExceptionTexts;

	/// <summary>
	/// A service that provides operations to set and work with the application-wide global mandator number.
	/// </summary>
	public class GlobalMandatorService : IGlobalMandatorService
	{
		private const char Delimiter = '\u0016';

		private bool isChooserActive;

		private object globalViewModel;

		/// <summary>
		/// Initializes a new instance of the <see cref="GlobalMandatorService"/> class.
		/// </summary>
		/// <param name="globalViewModel">The global view model.</param>
		public GlobalMandatorService(object globalViewModel)
		{
			this.globalViewModel = globalViewModel;

			ClientServiceManager.Current.GetService<IEventAggregatorService>()
				.WhenChanged<RequestChangeGlobalMandator>()
				.Subscribe(x =>
					{
						this.ChangeGlobalMandatorInternal(globalViewModel, x.ProposedMandator, x.IsUserInteractionRequested);
					});
			ClientServiceManager.Current.GetService<IEventAggregatorService>()
				.WhenChanged<RequestCloseGlobalMandator>()
				.Subscribe(x =>
				{
					this.CloseGlobalMandator(globalViewModel);
				});
		}

		#region IGlobalMandatorService Members

		/// <summary>
		/// Determines whether the global mandator is set.
		/// </summary>
		/// <param name="callingViewModel">The calling view model.</param>
		/// <returns>
		/// 	<c>true</c> if the global mandator is set; otherwise, <c>false</c>.
		/// </returns>
		public bool IsGlobalMandatorSet(object callingViewModel)
		{
			return ClientServiceManager.Current.GetService<IModuleService>()
				.GetModuleContext(this.globalViewModel)
				.LegacyContext
				.MandatorNumber > 0;
		}

		/// <summary>
		/// Updates the global mandator data.
		/// </summary>
		/// <param name="callingViewModel">The view model that requests this operation.</param>
		public void UpdateGlobalMandatorData(object callingViewModel)
		{
			var moduleContext = ClientServiceManager.Current.GetService<IModuleService>()
				.GetModuleContext(this.globalViewModel);

			ClientServiceManager.Current.GetService<IMandatorChooserService>()
				.UpdateModuleContext(moduleContext);

			ClientServiceManager.Current.GetService<IEventAggregatorService>()
				.PublishProcessIndependent(
					new GlobalMandatorChanged
						{
							Mandator = moduleContext.LegacyContext.MandatorNumber
						});
		}

		/// <summary>
		/// Opens a view where the user can change/explore the global mandator, as well as other information, e.g.from other modules.
		/// </summary>
		/// <param name="callingViewModel">The calling view model.</param>
		/// <returns>True if the requested action succeeded, false otherwise.</returns>
		public bool ChangeGlobalMandator(object callingViewModel)
		{
			return this.ChangeGlobalMandatorInternal(callingViewModel, null, true);
		}

		/// <summary>
		/// This operation opens a view where the user can change/explore the global mandator, as well as other information, e.g from other modules. Afterwards, the mandator is set to the given number.
		/// </summary>
		/// <param name="callingViewModel">Some RENBEVIA.NET object (may be null).</param>
		/// <param name="proposedMandatorNumber">The proposed mandator number.</param>
		/// <returns>True if the requested action succeeded, false otherwise.</returns>
		public bool ChangeGlobalMandator(object callingViewModel, long? proposedMandatorNumber)
		{
			return this.ChangeGlobalMandatorInternal(callingViewModel, proposedMandatorNumber, true);
		}

		/// <summary>
		/// Changes the global mandator without the user interaction.
		/// </summary>
		/// <param name="callingViewModel">The calling view model.</param>
		/// <param name="newMandatorNumber">The new mandator number.</param>
		/// <returns>
		/// True if the requested action succeeded, false otherwise.
		/// </returns>
		public bool ChangeGlobalMandatorWithoutInteraction(object callingViewModel, long newMandatorNumber)
		{
			return this.ChangeGlobalMandatorInternal(callingViewModel, newMandatorNumber, false);
		}

		/// <summary>
		/// This operation closes the global mandator.
		/// </summary>
		/// <param name="callingViewModel">Some RENBEVIA.NET object (may be null).</param>
		/// <returns>True, if the operation succeeded, false otherwise.</returns>
		/// <exception cref="ShellException">Thrown, if registry operation fails.</exception>
		public bool CloseGlobalMandator(object callingViewModel)
		{
			var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();

			var moduleContext = ClientServiceManager.Current.GetService<IModuleService>()
				.GetModuleContext(this.globalViewModel);
			SafelySetMandatorNumber(moduleContext, 0);

			// Set values to defaults.
			moduleContext.LegacyContext.MandatorDescription = null;
			moduleContext.LegacyContext.MandatorTypDescription = null;
			moduleContext.LegacyContext.BusinessYearStartMonth = 0;
			moduleContext.LegacyContext.BusinessYearEndMonth = 0;
			moduleContext.LegacyContext.MaxPersonalAccountNumber = 0;
			moduleContext.LegacyContext.StandardChartOfAccounts = 0;
			moduleContext.LegacyContext.BaseCurrencyCode = string.Empty;
			moduleContext.LegacyContext.IsWriteProtectedMandator = false;

			// Save for the next time TSA.NET is used.
			try
			{
				RegistryAccess.SetWinnerValue(ShellRegistrySettings.TnaAppMandatorNumberSetting, string.Empty);
			}
			catch (RegistryAccessFailedException ex)
			{
				throw new ShellException(ex.Message, ex);
			}

			CloseEmployeePersonalInformation(supervisor);
			return true;
		}

		#endregion

		private bool ChangeGlobalMandatorInternal(object callingViewModel, long? proposedMandatorNumber, bool chooseInteractively)
		{
			var service = ClientServiceManager.Current.GetService<IMessageService>();
			var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(this.globalViewModel);
			string jid = moduleContext.LegacyContext.JId;

			string userInput;
			int maxProtocolValue;
			string newMandatorNumber;
			string employeeNumber;
			string currentTimerStatus;
			string employeeChoosingAvailable;
			string currentMidModuleStatus;

			while (true)
			{
				// Get parameters from the database
				try
				{
					userInput = CacheLegacyAccessHelpers.PerformCacheCall(CacheLegacyCalls.GetCurrentGlobalMandatorInfo, jid);
				}
				catch (CacheLegacyCallException exc)
				{
					throw new ShellException(exc.Message, exc);
				}

				if (!CacheLegacyAccessHelpers.IsErcZero(userInput))
				{
					service.ShowBlockingMessage(callingViewModel, CacheLegacyAccessHelpers.GetErx(userInput), MessageIntention.Error);
					return false;
				}

				maxProtocolValue = CacheLegacyAccessHelpers.GetNumericPiece(userInput, Delimiter, 11);
				if (maxProtocolValue == 0)
				{
					maxProtocolValue = 5;
				}

				newMandatorNumber = proposedMandatorNumber != null ? proposedMandatorNumber.ToString() : CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 2);
				employeeNumber = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 7);
				currentTimerStatus = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 8);
				employeeChoosingAvailable = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 9);

				if (ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>().GetRunningInstances().Any())
				{
					employeeChoosingAvailable = "0";
				}

				currentMidModuleStatus = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 10);

				if (!chooseInteractively)
				{
					break;
				}

				try
				{
					userInput = this.ShowMandatorChooserDialog(
						callingViewModel,
						moduleContext,
						newMandatorNumber,
						employeeNumber,
						currentTimerStatus,
						employeeChoosingAvailable,
						currentMidModuleStatus);

					newMandatorNumber = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 0);
					employeeNumber = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 1);
					currentTimerStatus = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 2);
					currentMidModuleStatus = CacheLegacyAccessHelpers.GetPiece(userInput, Delimiter, 3);

					if (userInput.Contains("#"))
					{
						this.ShowMandatorCreationDialogAndHandleExceptions(callingViewModel);
						continue;
					}
				}
				catch (InvalidOperationException)
				{
					service.ShowBlockingMessage(
						callingViewModel,
						"Die globale Mandantenauswahl ist schon aktiv. Bitte wählen Sie zuerst einen globlen Mandanten aus.",
						MessageIntention.Info);
					return false;
				}

				break;
			}

			if (newMandatorNumber.Equals("0") || newMandatorNumber.Equals(string.Empty))
			{
				return false;
			}

			long oldMandatorNumber = moduleContext.LegacyContext.MandatorNumber;
			try
			{
				long newMandatorNumberParsed = long.Parse(newMandatorNumber);
				SafelySetMandatorNumber(moduleContext, newMandatorNumberParsed);
			}
			catch (FormatException exc)
			{
				throw new ShellException(ExceptionTexts.InvalidMandatorNumber, exc);
			}
			catch (OverflowException exc)
			{
				throw new ShellException(ExceptionTexts.InvalidMandatorNumber, exc);
			}

			try
			{
				this.UpdateGlobalMandatorData(callingViewModel);
			}
			catch (ShellException selectedMandatorException)
			{
				SafelySetMandatorNumber(moduleContext, oldMandatorNumber); // Revert to old mandator in case of exception after setting of new mandator.
				service.ShowBlockingMessage(callingViewModel, selectedMandatorException.Message, MessageIntention.Error);
				return false;
			}

			// Save value for the next time TSA.NET starts.
			try
			{
				RegistryAccess.SetWinnerValue(ShellRegistrySettings.TnaAppMandatorNumberSetting, newMandatorNumber);
			}
			catch (RegistryAccessFailedException ex)
			{
				throw new ShellException(ex.Message, ex);
			}

			new MandatorQuickSelectProvider().AddToRecentItems(
				callingViewModel,
				newMandatorNumber,
				moduleContext.LegacyContext.MandatorDescription);

			this.HandleRenbeviaTimerExecution(callingViewModel, currentTimerStatus);
			this.HandleEmployeePersonalInformationDisplay(callingViewModel, currentMidModuleStatus, maxProtocolValue, employeeNumber);
			return true;
		}

		private static void SafelySetMandatorNumber(IModuleContext moduleContext, long newMandatorNumber)
		{
			ClientServiceManager.Current.GetService<ILoggingService>()
				.Log("Neue Mandantennummer: " + newMandatorNumber);
			((LegacyContext)moduleContext.LegacyContext).NotifyOnAccessIfDeveloper = false;
			moduleContext.LegacyContext.MandatorNumber = newMandatorNumber;
			((LegacyContext)moduleContext.LegacyContext).NotifyOnAccessIfDeveloper = true;
		}

		private void ShowMandatorCreationDialogAndHandleExceptions(object callingViewModel)
		{
			var service = ClientServiceManager.Current.GetService<IMessageService>();
			var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();

			// Create mandator (now via renbevia.net)
			try
			{
				supervisor.LaunchModule(callingViewModel, ModuleStartup.CreationFixedMandatorWizard);
			}
			catch (Exception exc) when (exc is ArgumentException || exc is KeyNotFoundException || exc is RecoverableModuleExecutionException)
			{
				service.ShowBlockingErrorMessage(callingViewModel, ExceptionTexts.CouldNotRunUnspecifiedModule, ErrorSeverity.Normal);
			}
		}

		private string ShowMandatorChooserDialog(object viewModel, IModuleContext moduleContext, string proposedMandatorNumber, string employeeNumber, string currentTimerStatus, string employeeChoosingAvailable, string currentMidModuleStatus)
		{
			if (this.isChooserActive)
			{
				throw new InvalidOperationException();
			}

			try
			{
				this.isChooserActive = true;
				dynamic startObject = ClassLoaderHelper.CreateInstance("dll.SBWPF_START", "clsSTART");

				/* Initialize the legacy start object's variables. */
				RenbeviaComLibraryHelpers.SetUnifiedLegacyProperties(startObject, DefaultParameters.All, moduleContext, viewModel);
				startObject.GMDNR = proposedMandatorNumber;
				startObject.GMANR = employeeNumber;
				startObject.GTIMER = currentTimerStatus;
				startObject.GWARNSYS = currentMidModuleStatus;
				startObject.GMANRAktiv = employeeChoosingAvailable != "0";

				/* Call the legacy start object's main form and retrieve its return value. */
				RenbeviaComLibraryHelpers.InvokeLegacyMethod(startObject, "ShowGMAND");
				return (string)startObject.Auswertung;
			}
			catch (Exception exc) when (exc is CouldNotCreateComInstanceException || exc is ArgumentException)
			{
				throw new ShellException(exc.Message, exc);
			}
			catch (Exception exc) when (exc is RuntimeBinderException || exc is MissingMemberException || exc is System.Reflection.TargetInvocationException || exc is MemberAccessException)
			{
				throw new ShellException(ExceptionTexts.DynamicObjectAccessFailed, exc);
			}
			finally
			{
				this.isChooserActive = false;
			}
		}

		private void HandleEmployeePersonalInformationDisplay(
			object viewModel,
			string newModuleStatus,
			int intervalForDisplayUpdate,
			string employeeNumber)
		{
			var service = ClientServiceManager.Current.GetService<IMessageService>();
			var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();

			// Handle Display of MID Module.
			if (newModuleStatus.Equals("2"))
			{
				// Close old instance (if any)
				CloseEmployeePersonalInformation(supervisor);

				try
				{
					// Start MID module if so requested.
					if (newModuleStatus.Equals("2"))
					{
						supervisor.LaunchModule(viewModel, ModuleStartup.EmployeePersonalInformationTask);
					}
				}
				catch (Exception exc) when (exc is ArgumentException || exc is KeyNotFoundException || exc is RecoverableModuleExecutionException)
				{
					service.ShowException(viewModel, ExceptionTexts.CouldNotRunEmployeePersonalInformation, exc);
				}
			}
			else
			{
				CloseEmployeePersonalInformation(supervisor);
			}
		}

		/// <summary>Closes the module instance of the specified lifecycle supervisor.</summary>
		/// <param name="supervisor">The supervisor that controls the MID module.</param>
		private static void CloseEmployeePersonalInformation(IModuleLifecycleSupervisorService supervisor)
		{
			var entry =
				supervisor.GetRunningInstance(ModuleStartup.EmployeePersonalInformationTask);

			if (entry != null && supervisor.RequestModuleTermination(entry))
			{
				supervisor.TerminateModule(entry);
			}
		}

		private void HandleRenbeviaTimerExecution(object viewModel, string newTimerStatus)
		{
			var moduleContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(viewModel);
			var service = ClientServiceManager.Current.GetService<IMessageService>();
			var supervisor = ClientServiceManager.Current.GetService<IModuleLifecycleSupervisorService>();

			string jId = moduleContext.LegacyContext.JId;

			// Handle the TMS (= "Renbevia.Timer")
			if (newTimerStatus.Equals("2"))
			{
				bool ticking = this.IsRenbeviaTimerTicking(jId);
				if (ticking)
				{
					string message = this.GetRenbeviaTimerWarningMessage(jId);
					service.ShowBlockingMessage(viewModel, message, MessageIntention.Error);
				}
				else
				{
					// Close TMS (if it's already running).
					supervisor
						.TerminateAllModuleInstancesWithStartupId(ModuleStartup.ClientStartupTimingManagementSystem);
				}

				try
				{
					supervisor.LaunchModule(viewModel, ModuleStartup.ClientStartupTimingManagementSystem, "NOMENU");
				}
				catch (Exception exc) when (exc is ArgumentException || exc is KeyNotFoundException || exc is RecoverableModuleExecutionException)
				{
					service.ShowBlockingErrorMessage(
						viewModel,
						string.Format(ExceptionTexts.RenbeviaTimerModuleExecutionError, exc.Message),
						ErrorSeverity.Normal);
				}
			}
		}

		private bool IsRenbeviaTimerTicking(string jId)
		{
			return CacheLegacyAccessHelpers.GetNumericPiece(
				CacheLegacyAccessHelpers.PerformCacheCall(CacheLegacyCalls.CheckIfTimerTicking, jId),
				Delimiter,
				0) != 0;
		}

		private string GetRenbeviaTimerWarningMessage(string jId)
		{
			return CacheLegacyAccessHelpers.GetPiece(
				CacheLegacyAccessHelpers.PerformCacheCall(CacheLegacyCalls.CheckIfTimerTicking, jId),
				Delimiter,
				1);
		}
	}
}
