/*
 * Builds fixed design-time data for one expanded activity item. The constructor fills each
 * settable property with Russian sample text: one film activity at one building, one rubric, three
 * contacts, one organizer and one sponsor. All members are plain auto-properties that raise no
 * change notification, so changes made after construction are not pushed to a bound view.
 * DateTextHelper is the only computed member.
 */
using System.Collections.Generic;
using Brabenex.Model.Data.Entities;
using Brabenex.ViewModel;

namespace Brabenex.View.SampleData
{
    public class ActivityItemSample : IActivityItemViewModel
    {
        public ActivityItemSample()
        {
            // Expanded so the designer shows the details, contacts and sponsors, not just the
            // header.
            IsExpanded = true;
            // Fixed text, not derived from the activity; it pairs with ShowAvailability being set
            // true below.
            AvailabilityString = "платно";
            // Both prefixes end with a colon and a space, so the place or organizer name can
            // follow them directly.
            PlacesPrefix = "Место проведения: ";
            OrganizersPrefix = "Проводит: ";
            // Free-form text listing single days and a range together, to test how mixed date
            // lists wrap.
            CalendarString = "20, 23-26 ноя; 5 дек";
            // Built from the model's SampleData entity types, so no real data source is needed in
            // the designer.
            Activity = new Model.Data.Entities.SampleData.Activity
            {
                Name = "Премьера нового фильма!",
                TimeDetails = "12:00-15:00",
                ShowAvailability = true,
                Places = new List<IActivityPlace> {
                    new Model.Data.Entities.SampleData.ActivityPlace
                    {
                        // The place sets only its Building's BestDisplayId, and the place's other
                        // members keep their defaults.
                        Building = new Model.Data.Entities.SampleData.Building
                        {
                            BestDisplayId = "Ленина, 11"
                        }
                    }
                },
                MinAge = 14,
                Details = "Этот фильм просто великолепен. Бюджет нереальный, все хотят его посмотреть!",
                SpecialRequirements = "Возраст - от 14 лет",
                TicketAndPriceDetails = "Стоимость сеанса - 200 р.\nЕсли предъявите купон инфогорода - скидка 50%"
            };
            // A single rubric, so the sorted order of RubricsSorted cannot show in the designer.
            this.RubricsSorted = new List<IActivityRubric>() { new Model.Data.Entities.SampleData.ActivityRubric { RubricId = 1, Name = "Кино" } };
            // Two phone contacts with different descriptions show how duplicates of one contact
            // type are listed.
            Contacts = new ContactsViewModel(this, new List<IContact>(){
                    new Model.Data.Entities.SampleData.Contact() {ContactType = ContactType.Website, Value="www.site.com"},
                    new Model.Data.Entities.SampleData.Contact() {ContactType = ContactType.Phone, Value="33-33-33", Description="заказ билетов"},
                    new Model.Data.Entities.SampleData.Contact() {ContactType = ContactType.Phone, Value="44-44-44", Description="решение проблем"}
                }, true);

            // Organizers and Sponsors each hold one company, which gives each list a single entry
            // to render.
            Organizers = new List<ICompany>() { new Model.Data.Entities.SampleData.Company { Name = "Горняк, кинотеатр" } };
            Sponsors = new List<ICompany>() { new Model.Data.Entities.SampleData.Company { Name = "Инфогород, информационное агентство" } };
        }
        public Model.Data.Entities.IActivity Activity { get; set; }
        public bool IsExpanded { get; set; }
        public string AvailabilityString { get; set; }
        public string PlacesPrefix { get; set; }
        public string OrganizersPrefix { get; set; }
        public string CalendarString { get; set; }

        public IEnumerable<IActivityRubric> RubricsSorted { get; set; }
        public ContactsViewModel Contacts { get; set; }
        public IEnumerable<ICompany> Organizers { get; set; }
        public IEnumerable<ICompany> Sponsors { get; set; }

        public string DateTextHelper
        {
            get
            {
                // Fixed text; it does not follow from CalendarString or Activity.
                return "с 23 декабря";
            }
        }
    }
}
