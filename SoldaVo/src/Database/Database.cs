using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SoldaVo.Models;
using SQLite;

namespace SoldaVo.Database
{
  /// <summary>
  /// All reads sort by descending ID, so the newest line comes first.
  /// </summary>
  public class Database
  {
    private readonly SQLiteAsyncConnection _database;

    /// <summary>
    /// Constructor - Establishes connection to SQLite, then creates the DocPosition table, named after its model. 
    /// </summary>
    /// <param name="dbPath">Path to the file used to store the data.</param>
    public Database(string dbPath)
    {
      _database = new SQLiteAsyncConnection(dbPath, true);
      // Blocks on table creation so the table exists before any query; this blocks the calling
      // thread.
      _ = _database.CreateTableAsync<DocPosition>().Result;
    }

    /// <summary>
    ///  Retrieves all posotin from the database.
    /// </summary>
    /// <returns>A Task, with a leist containing all posotins.</returns>
    public Task<List<DocPosition>> GetDocPositionsAsync()
    {
      return _database.Table<DocPosition>().OrderByDescending(x => x.ID).ToListAsync();
    }

    /// <summary>
    /// Returns the most recent line with this barcode, or null.
    /// </summary>
    public Task<DocPosition> DocPositionEnabledToRemoveAsyncByCode(string code)
    {
      return _database.Table<DocPosition>().Where(m => m.Barcode == code).OrderByDescending(x => x.ID).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Acts on the newest matching line: deletes it if its quantity is 1 or it is a weight item,
    /// otherwise takes one off. With no match, or quantity 0 or below, nothing changes and the
    /// result is 0.
    /// </summary>
    public Task<int> DeleteOrUpdateDocPositionsAsyncByCode(string code)
    {
      int oneItem = 1;
      Task<int> result = Task<int>.Factory.StartNew(delegate
      {
        return 0;
      });
      // Blocks on the query, so calling this from the UI thread stalls it.
      var pos = _database.Table<DocPosition>().Where(m => m.Barcode == code).OrderByDescending(x => x.ID).FirstOrDefaultAsync().Result;
      if (pos != null && (pos.Qty == oneItem || pos.IsWeight))
      {
        result = DeleteDocPositionAsync(pos);
      }
      else if (pos != null && pos.Qty > 0)
      {
        pos.Qty--;
        result = SaveDocPositionAsync(pos);
      }

      return result;
    }

    public Task<List<DocPosition>> DeleteLastDocPositionsAsync()
    {
      // The newest line by ID counts as the last position.
      var poss = _database.Table<DocPosition>().OrderByDescending(x => x.ID).FirstOrDefaultAsync().Result;
      // The delete ends before the list below is read, so the list no longer holds the line.
      _ = DeleteDocPositionAsync(poss).Result;
      return _database.Table<DocPosition>().OrderByDescending(x => x.ID).ToListAsync();
    }

    public Task<List<DocPosition>> DeleteAllDocPositionsAsync()
    {
      var poss = _database.Table<DocPosition>().OrderByDescending(x => x.ID).ToListAsync().Result;
      foreach (var pos in poss)
      {
        // Each delete ends before the next, so the list returned below is empty.
        _ = DeleteDocPositionAsync(pos).Result;
      }
      return _database.Table<DocPosition>().OrderByDescending(x => x.ID).ToListAsync();
    }

    /// <summary>
    /// Retrieves a specific position from the database.
    /// </summary>
    /// <param name="id">The id of the poisotn.</param>
    /// <returns>A Task, containing the posiotn with the specific id.</returns>
    public Task<DocPosition> GetDocPositionAsync(int id)
    {
      return _database.Table<DocPosition>().Where(i => i.ID == id).FirstOrDefaultAsync();
    }

    /// <summary>
    /// Saves a specific posiotn to the database.
    /// </summary>
    /// <param name="document">The posioni to save.</param>
    /// <returns></returns>
    public Task<int> SaveDocPositionAsync(DocPosition document)
    {
      // ID 0 means a line never inserted; AutoIncrement assigns the ID on insert.
      if (document.ID != 0)
      {
        return _database.UpdateAsync(document);
      }
      else
      {
        return _database.InsertAsync(document);
      }
    }

    /// <summary>
    /// Deletes a position from the database.
    /// </summary>
    /// <param name="document">The posioni to delete.</param>
    /// <returns></returns>
    public Task<int> DeleteDocPositionAsync(DocPosition document)
    {
      return _database.DeleteAsync(document);
    }
  }
}
