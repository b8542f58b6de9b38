using System.Collections.Generic;
using System.Linq;
using Renbevia.Core;
using Renbevia.LegacyInfrastructure;

namespace Renbevia.ShellInfrastructure
{
    /// <summary>The presence status of an employee with the message the employee shows with it.</summary>
    public class EmployeeStatus : NotifyPropertyBase
    {
        private string messageValue;
        private string additionalStatusValue;

        public string Name { get; set; }

        public string Message
        {
            get { return this.messageValue; }
            set { this.SetProperty(ref this.messageValue, value); }
        }

        /// <summary>A status shown beside the presence status (e.g. a phone call), kept when the presence status changes.</summary>
        public string AdditionalStatus
        {
            get { return this.additionalStatusValue; }
            set { this.SetProperty(ref this.additionalStatusValue, value); }
        }
    }

    /// <summary>A status the user can choose.</summary>
    public class SelectableStatus : EmployeeStatus
    {
    }

    /// <summary>An employee and the status the employee has set.</summary>
    public class EmployeeWithStateModel : NotifyPropertyBase
    {
        private EmployeeStatus statusValue;

        /// <summary>The employee number.</summary>
        public string Id { get; set; }

        public EmployeeStatus Status
        {
            get { return this.statusValue; }
            set { this.SetProperty(ref this.statusValue, value); }
        }
    }

    /// <summary>The logged-in employee and the employees' presence status.</summary>
    public interface IEmployeeService : IClientService
    {
        /// <summary>Forgets the employee data read so far.</summary>
        void Clear();

        /// <summary>Reads the logged-in employee again.</summary>
        void Update(object callingViewModel);

        EmployeeWithStateModel GetCurrentEmployee(object callingViewModel);

        List<SelectableStatus> GetAvailableStatuses(object callingViewModel);

        void SetStatus(object callingViewModel, string employeeId, EmployeeStatus status);
    }

    /// <summary>
    /// The logged-in employee is read from the legacy server (the employee number of the current global mandator info).
    /// The server keeps no presence status, so the status is kept in the user settings per employee.
    /// </summary>
    public class EmployeeService : IEmployeeService
    {
        private const string SettingsContext = "EmployeeStatus";
        private static readonly string[] StatusNames = { "Anwesend", "In Besprechung", "Im Außendienst", "Abwesend" };

        private EmployeeWithStateModel currentEmployee;

        public void Clear()
        {
            this.currentEmployee = null;
        }

        public void Update(object callingViewModel)
        {
            var legacyContext = ClientServiceManager.Current.GetService<IModuleService>().GetModuleContext(callingViewModel).LegacyContext;
            string mandatorInfo = CacheLegacyAccessHelpers.PerformCacheCall("SYS.START.RenbeviaStart.GetCurrentGlobalMandatorInfo", legacyContext.JId);
            CacheLegacyAccessHelpers.ThrowOnCacheException<CacheCallException>(mandatorInfo);
            string employeeId = CacheLegacyAccessHelpers.GetPiece(mandatorInfo, '\u0016', 7);
            this.currentEmployee = new EmployeeWithStateModel
            {
                Id = employeeId,
                Status = GetStoredStatus(callingViewModel, employeeId),
            };
        }

        public EmployeeWithStateModel GetCurrentEmployee(object callingViewModel)
        {
            if (this.currentEmployee == null)
            {
                this.Update(callingViewModel);
            }

            return this.currentEmployee;
        }

        public List<SelectableStatus> GetAvailableStatuses(object callingViewModel)
        {
            var current = this.GetCurrentEmployee(callingViewModel).Status;
            return StatusNames.Select(name => new SelectableStatus { Name = name, Message = name == current.Name ? current.Message : string.Empty }).ToList();
        }

        public void SetStatus(object callingViewModel, string employeeId, EmployeeStatus status)
        {
            var stored = new EmployeeStatus { Name = status.Name, Message = status.Message, AdditionalStatus = status.AdditionalStatus };
            ClientServiceManager.Current.GetService<IUserSettingsService>().SetUserSettings(callingViewModel, employeeId ?? string.Empty, stored, SettingsContext);
            if (this.currentEmployee != null && this.currentEmployee.Id == employeeId)
            {
                this.currentEmployee.Status = stored;
            }
        }

        private static EmployeeStatus GetStoredStatus(object callingViewModel, string employeeId)
        {
            return ClientServiceManager.Current.GetService<IUserSettingsService>().GetUserSettings<EmployeeStatus>(callingViewModel, employeeId ?? string.Empty, SettingsContext)
                   ?? new EmployeeStatus { Name = StatusNames[0], Message = string.Empty };
        }
    }
}
