/*
 * Holds the habit option lists used in registration: health, cooking, eating and money choices.
 */
using System.Collections.Generic;

namespace DorneVik.Models
{
    public class RegHabbitsBusinessData
    {
        public IEnumerable<HealthChoices> HealthChoices { get; set; }
        public IEnumerable<CookingChoices> CookingOptions { get; set; }
        public IEnumerable<EatingChoices> EatingChoices { get; set; }
        public IEnumerable<MoneyChoices> MoneyChoices { get; set; }
    }
}
