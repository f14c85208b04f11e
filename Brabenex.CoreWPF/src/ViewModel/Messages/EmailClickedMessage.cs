/*
 * Carries an email string plus optional company and activity ids, both nullable.
 */
namespace Brabenex.ViewModel.Messages
{
    public class EmailClickedMessage
    {
        public string Email { get; set; }
        
        public int? CompanyId { get; set; }
        
        public int? ActivityId { get; set; }
    }
}
