/*
 * Two plain data holders with no logic. CompanyDetails has an explicit empty constructor, so every
 * property starts null.
 */
namespace Forms.Common.Core
{
    public class LogModel
    {
        public string Message { get; set; }
        public string StackTrace { get; set; }
        public string Info { get; set; }
    }

    public class CompanyDetails {
        public CompanyDetails() {

        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Endpoint { get; set; }
    }
}
