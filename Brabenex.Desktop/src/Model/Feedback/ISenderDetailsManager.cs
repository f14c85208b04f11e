/*
 * Contract for the sender's contact details, with Save, IsSaved, and a Delete that takes an
 * optional wipeFromMemory flag.
 */
namespace Brabenex.Model.Feedback {
    interface ISenderDetailsManager {
        string Email { get; set; }
        string Phone { get; set; }
        string Details { get; set; }
        bool IsSaved { get; }

        void Save();
        void Delete(bool wipeFromMemory = false);
    }
}
