// Stand-in for Aspose.Email's MapiCalendar and MapiTask: an appointment or a task of the plain
// stand-in store; an appointment is saved for real as an iCalendar VEVENT.
using System;
using System.Globalization;
using System.IO;

namespace Aspose.Email.Calendar
{
    public enum AppointmentSaveFormat
    {
        Ics
    }
}

namespace Aspose.Email.Mapi
{
    public class MapiCalendar : IMapiMessageItem
    {
        /// <summary>
        /// End date and location are private here. Aspose.Email's MapiCalendar exposes them as
        /// EndDate and Location.
        /// </summary>
        private readonly DateTime endDate;
        private readonly string location;

        internal MapiCalendar(string subject, DateTime startDate, DateTime endDate, string location)
        {
            Subject = subject;
            StartDate = startDate;
            this.endDate = endDate;
            this.location = location;
        }

        public string Subject { get; }

        public DateTime StartDate { get; }

        public void Save(string path, Calendar.AppointmentSaveFormat format)
        {
            File.WriteAllText(path, "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//Stand-in//Calendar//EN\r\nBEGIN:VEVENT\r\n"
                + "UID:" + Guid.NewGuid() + "\r\n"
                + "DTSTAMP:" + DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture) + "\r\n"
                + "SUMMARY:" + MapiContact.Escape(Subject) + "\r\n"
                + "DTSTART:" + StartDate.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + "\r\n"
                + "DTEND:" + endDate.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture) + "\r\n"
                + "LOCATION:" + MapiContact.Escape(location) + "\r\n"
                + "END:VEVENT\r\nEND:VCALENDAR\r\n");
        }
    }

    public class MapiTask : IMapiMessageItem
    {
        /// <summary>
        /// Subject and due date are internal fields here, where Aspose.Email's MapiTask has public
        /// Subject and DueDate properties.
        /// </summary>
        internal readonly string subject;
        internal readonly DateTime dueDate;

        internal MapiTask(string subject, DateTime dueDate)
        {
            this.subject = subject;
            this.dueDate = dueDate;
        }
    }
}
