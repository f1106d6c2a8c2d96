/*
 * Defines the lookup entries used by the registration and search models, most of them just an id
 * and a display name. Religion, Caste and SubCaste form one tree, and Country, State and City
 * another: each parent lists its children, and each child also stores its parent's id, so the data
 * can be walked down or joined back up.
 */
using System.Collections.Generic;

namespace DorneVik.Models
{
    public class Gender
    {
        public int GenderId { get; set; }
        public string Name { get; set; }
    }

    public class ProfileFor
    {
        public int ProfileForId { get; set; }
        public string Name { get; set; }
    }

    public class Height
    {
        public int HeightId { get; set; }
        public string Name { get; set; }
    }

    public class MaritalStatus
    {
        public int MaritalStatusId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Root of the religion tree; each entry in Castes also records a ReligionId, and nothing in
    /// these classes keeps that id in step with the nesting.
    /// </summary>
    public class Religion
    {
        public int ReligionId { get; set; }
        public string Name { get; set; }
        public List<Caste> Castes { get; set; }
    }

    /// <summary>
    /// Middle level: ReligionId points up to the religion, SubCastes down to the next level.
    /// </summary>
    public class Caste
    {
        public int CasteId { get; set; }
        public string Name { get; set; }
        public int ReligionId { get; set; }
        public List<SubCaste> SubCastes { get; set; }
    }

    /// <summary>
    /// Leaf of the religion tree, tied to its caste by CasteId.
    /// </summary>
    public class SubCaste
    {
        public int SubCasteId { get; set; }
        public string Name { get; set; }
        public int CasteId { get; set; }
    }

    public class FamilyStatus
    {
        public int FamilyStatusId { get; set; }
        public string Name { get; set; }
    }

    public class Education
    {
        public int EducationId { get; set; }
        public string Name { get; set; }
    }

    public class EmployedIn
    {
        public int EmployedInId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// The only entry here with an Abbreviation beside its Name.
    /// </summary>
    public class Occupation
    {
        public int OccupationId { get; set; }
        public string Name { get; set; }
        public string Abbreviation { get; set; }
    }

    public class AnnualIncome
    {
        public int AnnualIncomeId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Root of the location tree; PhoneCode sits at country level and States nests the next level.
    /// </summary>
    public class Country
    {
        public int CountryId { get; set; }
        public string Name { get; set; }
        public string PhoneCode { get; set; }
        public byte FrequentlyUsed { get; set; }
        public List<State> States { get; set; }
    }

    /// <summary>
    /// CountryId links up to the country, Cities down to the leaf level.
    /// </summary>
    public class State
    {
        public int StateId { get; set; }
        public string Name { get; set; }
        public int CountryId { get; set; }
        public List<City> Cities { get; set; }
    }

    /// <summary>
    /// Leaf of the location tree, tied to its state by StateId.
    /// </summary>
    public class City
    {
        public int CityId { get; set; }
        public string Name { get; set; }
        public int StateId { get; set; }
    }

    public class YesNoChoices
    {
        public int YesNoChoicesId { get; set; }
        public string Name { get; set; }
    }

    public class CookingChoices
    {
        public int CookingChoicesId { get; set; }
        public string Name { get; set; }
    }

    public class HealthChoices
    {
        public int HealthChoicesId { get; set; }
        public string Name { get; set; }
    }

    public class EatingChoices
    {
        public int EatingChoicesId { get; set; }
        public string Name { get; set; }
    }

    public class MoneyChoices
    {
        public int MoneyChoicesId { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Kept apart from Dosham: RegReligionBusinessData exposes both lists, each keyed by its own
    /// id.
    /// </summary>
    public class DoshamChoices
    {
        public int DoshamChoicesId { get; set; }
        public string Name { get; set; }
    }

    public class Dosham
    {
        public int DoshamId { get; set; }
        public string Name { get; set; }
    }

    public class EatingHabbit
    {
        public int EatingHabbitId { get; set; }
        public string Name { get; set; }
    }

    public class MoneyHabbit
    {
        public int MoneyHabbitId { get; set; }
        public string Name { get; set; }
    }
}
