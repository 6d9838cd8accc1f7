/*
 * Checks that QueryStreamAsync yields Dapper-mapped rows in query order, and that cancelling its
 * token during enumeration ends the loop with an OperationCanceledException.
 */
using Dapper;
using YesSql.Data;

namespace YesSql.Tests;

public sealed class DapperStreamingTests
{
    private const string Select = "select id, name from t order by id";

    public sealed record Row(long Id, string Name);

    [Fact]
    public async Task YieldsTheMappedRowsInOrder()
    {
        // The three names get ids 1 to 3, as the expected records show.
        using var connection = Database.Open("a", "b", "c");

        var rows = await connection.QueryStreamAsync<Row>(new CommandDefinition(Select)).ToListAsync();

        Assert.Equal([new Row(1, "a"), new Row(2, "b"), new Row(3, "c")], rows);
    }

    [Fact]
    public async Task ATokenCancelledDuringEnumerationEndsIt()
    {
        using var connection = Database.Open("a", "b", "c");
        using var source = new CancellationTokenSource();
        var read = 0;

        await Assert.ThrowsAnyAsync<OperationCanceledException>(async () =>
        {
            await foreach (var row in connection.QueryStreamAsync<Row>(new CommandDefinition(Select), source.Token))
            {
                read++;
                // Cancelling after the first row must stop enumeration before the second row, so
                // read stays at 1.
                source.Cancel();
            }
        });
        Assert.Equal(1, read);
    }
}
