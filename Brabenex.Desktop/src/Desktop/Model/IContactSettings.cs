/*
 * Contract for the sender's email, phone and details, all readable and writable.
 */
namespace Brabenex.Desktop.Model {
    interface IContactSettings {
        string SenderEmail { get; set; }
        string SenderPhone { get; set; }
        string SenderDetails { get; set; }
    }
}
