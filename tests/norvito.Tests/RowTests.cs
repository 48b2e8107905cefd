/*
 * Checks norvito's row types through their results. MatchesFilter compares only the members set in
 * the filter, compares strings case-sensitively and never matches a null filter or row. Client
 * equality ignores the sales document and the call end date. A schedule row's toString writes its
 * date day first.
 */
using System;
using System.Collections.Generic;
using norvito;
using Xunit;

public class RowTests
{
    /// <summary>
    /// Each call builds a fresh row, so no test sees changes made by another.
    /// </summary>
    static ZSD_CHARG_ECHE Row() => new ZSD_CHARG_ECHE
    {
        DocumentVente = 12345, CommandeAchat = "PO1", CodeArticle = "MAT-100", Poste = 10,
        Date = new DateTime(2024, 3, 15), Quantite = 40, Origine = "EDI"
    };

    [Fact]
    public void MatchesFilterComparesOnlyTheMembersSetInTheFilter()
    {
        Assert.True(ObjectComparer.MatchesFilter(new ZSD_CHARG_ECHE { Poste = 10, Date = new DateTime(2024, 3, 15) }, Row()));
        Assert.False(ObjectComparer.MatchesFilter(new ZSD_CHARG_ECHE { CodeArticle = "MAT-100", Poste = 20 }, Row()));
        // An empty filter sets no member, so it matches any row.
        Assert.True(ObjectComparer.MatchesFilter(new Zvent4Entry(), new Zvent4Entry { Article = "MAT-100" }));
        Assert.False(ObjectComparer.MatchesFilter(new Zvent4Entry { Article = "mat-100" }, new Zvent4Entry { Article = "MAT-100" }));
    }

    [Fact]
    public void MatchesFilterNeverMatchesANullFilterOrRow()
    {
        Assert.False(ObjectComparer.MatchesFilter(null, new Zvent4Entry()));
        Assert.False(ObjectComparer.MatchesFilter(new Zvent4Entry(), null));
        Assert.False(ObjectComparer.MatchesFilter<Zvent4Entry>(null, null));
    }

    [Fact]
    public void ClientsWithTheSameNameAndOrderAreOneWhateverTheSalesDocument()
    {
        var clients = new HashSet<Client>
        {
            new Client("Dupont", "PO1", "SD1"),
            new Client("Dupont", "PO1", "SD2") { CallEndDate = DateTime.Today },
            new Client("Dupont", "PO2", "SD1"),
        };

        // Three clients are added, but the first two share name and order, so the set keeps only
        // two.
        Assert.Equal(2, clients.Count);
    }

    [Fact]
    public void ScheduleRowToStringGivesADayFirstDate()
    {
        // The date 2024-03-15 prints as 15/03/2024, between the other members joined by " | ".
        Assert.Equal("12345 | PO1 | MAT-100 | 10 | 15/03/2024 | 40 | EDI", Row().toString());
    }
}
