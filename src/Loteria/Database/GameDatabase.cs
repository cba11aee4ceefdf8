/*
 * Stores saved boards and the cards on each in a local SQLite file, and returns them as PlayTablet
 * objects with CardList filled. The DB property opens one shared instance and creates both tables
 * on first use. GetPlayTablet reads the database until GetPlayTabletList fills an in-memory
 * dictionary; after that it serves clones from the dictionary. Every save or delete clears the
 * cache flag, so the next list call reloads everything. Cards live in their own table, are joined
 * to a board by TabletId and are ordered by CardPos. Failures are logged and become null or a
 * no-op rather than being thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SQLite;
using Xamarin.Forms;
using TELSALIA;
using Loteria.Interfaces;

namespace Loteria.Database
{
    class GameDatabase
    {
        private static GameDatabase singletonInstance = null;
        private SQLiteAsyncConnection databaseAsync;
        private bool initalized = false;

        /// <summary>
        /// Keyed by board Id. It is read only while playTabletCacheValid is true. Only
        /// GetPlayTabletList sets the flag; SavePlayTablet and both DeletePlayTablet overloads clear it.
        /// </summary>
        private Dictionary<int, PlayTablet> playTabletCache;
        private bool playTabletCacheValid;

        public static GameDatabase DB
        {
            get
            {
                // Built lazily on first access; an exception while getting the path or opening is
                // logged, and the getter then returns null.
                if (GameDatabase.singletonInstance == null)
                {
                    try
                    {
                        IFileHelper fileHelper = DependencyService.Get<IFileHelper>();
                        bool isNew = false;
                        string dbPath = fileHelper.GetLocalFilePath("GameSQLite.db3");
                        if (!File.Exists(dbPath))
                        {
                            isNew = true;
                        }
                        GameDatabase database = new GameDatabase(dbPath);
                        // A handle whose tables could not be made is not kept, so the next access tries again.
                        if (database.initalized)
                        {
                            singletonInstance = database;
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.Track_App_Exception(e.Message, false);
                    }
                }
                return GameDatabase.singletonInstance;
            }
        }

        private GameDatabase(string dbPath)
        {
            try
            {
                // Each CreateTableAsync is waited on so both tables exist before initalized
                // becomes true; Wait wraps a failure in AggregateException, whose base exception
                // carries the underlying message.
                databaseAsync = new SQLiteAsyncConnection(dbPath, true);

                databaseAsync.CreateTableAsync<PlayTablet>().Wait();
                databaseAsync.CreateTableAsync<PlayTablet_PlayCard>().Wait();
                initalized = true;
            }
            catch (AggregateException e)
            {
                Logger.Track_App_Exception(e.GetBaseException().Message + " | " + e.StackTrace, false);
            }
            catch (ObjectDisposedException ode)
            {
                Logger.Track_App_Exception(ode.Message + " | " + ode.StackTrace, false);
            }
        }

        /// <summary>
        /// When the cache is valid it returns a clone, so callers can change the result without
        /// touching cached data. An id missing from the cache throws KeyNotFoundException, which is
        /// caught and gives null.
        /// </summary>
        public PlayTablet GetPlayTablet(int id)
        {
            try
            {
                if (playTabletCacheValid)
                {
                    return ClonePlayTablet(playTabletCache[id]);
                }
                // FirstAsync fails when no row has this Id; reading Result then throws an
                // AggregateException, logged below, and the method returns null.
                var task = databaseAsync.Table<PlayTablet>().Where(i => i.Id == id).FirstAsync();
                if (task != null)
                {
                    PlayTablet retVal = task.Result;
                    if (retVal != null)
                    {
                        // Cards are loaded separately because CardList is not a column; sorting by
                        // CardPos returns them in board order.
                        var cardsQuery = databaseAsync.Table<PlayTablet_PlayCard>().Where(i => i.TabletId == id).OrderBy(i => i.CardPos);
                        if (cardsQuery != null)
                        {
                            var cards = cardsQuery.ToListAsync().Result;
                            if (cards != null)
                            {
                                retVal.CardList = cards;
                                return retVal;
                            }
                        }
                    }
                }
            }
            catch (AggregateException agg)
            {
                Logger.Track_App_Exception(agg.InnerException.Message, false);
            }
            catch (Exception e)
            {
                Logger.Track_App_Exception(e.Message, false);
            }
            return null;
        }

        /// <summary>
        /// Copies each card into a new object and keeps Id and Created, so the copy maps to the
        /// same rows but shares no card objects with the cache. Expects CardList to be non-null.
        /// </summary>
        protected PlayTablet ClonePlayTablet(PlayTablet tablet)
        {
            List<PlayTablet_PlayCard> cardsCopy = new List<PlayTablet_PlayCard>();
            foreach (PlayTablet_PlayCard playCard in tablet.CardList)
            {
                PlayTablet_PlayCard newPlayCard = new PlayTablet_PlayCard(
                        playCard.Id,
                        playCard.TabletId,
                        playCard.CardId,
                        playCard.CardPos
                    );
                cardsCopy.Add(newPlayCard);
            }

            PlayTablet clonedTablet = new PlayTablet(tablet.Id, cardsCopy);
            clonedTablet.Created = tablet.Created;
            return clonedTablet;
        }

        /// <summary>
        /// Starts a query for all boards without waiting for it and without filling
        /// playTabletCache, so the cache flag stays as it was.
        /// </summary>
        public void PreloadPlayTabletList()
        {
            if (playTabletCacheValid == false)
            {
                try
                {
                    databaseAsync.Table<PlayTablet>().ToListAsync();
                }
                catch (Exception e)
                {
                    Logger.Track_App_Exception(e.Message, false);
                }
            } 
        }

        /// <summary>
        /// Loads every board, then its cards with one query per board, keys them by Id and marks
        /// the cache valid; later calls skip the database until a save or delete. It returns the
        /// cached objects themselves in a new list. On failure it returns null and the cache stays
        /// invalid.
        /// </summary>
        public List<PlayTablet> GetPlayTabletList()
        {
            if (playTabletCacheValid == false)
            {
                try
                {
                    var tablets = databaseAsync.Table<PlayTablet>().ToListAsync().Result;

                    foreach (PlayTablet tablet in tablets)
                    {
                        var cardsQuery = databaseAsync.Table<PlayTablet_PlayCard>().Where(i => i.TabletId == tablet.Id).OrderBy(i => i.CardPos);
                        if (cardsQuery != null)
                        {
                            var cards = cardsQuery.ToListAsync().Result;
                            if (cards != null)
                            {
                                tablet.CardList = cards;
                            }
                        }
                    }

                    playTabletCache = tablets.ToDictionary(p => p.Id);
                    playTabletCacheValid = true;

                }
                catch (Exception e)
                {
                    Logger.Track_App_Exception(e.Message, false);
                    return null;
                }
            }
            return playTabletCache.Values.ToList();
        }

        /// <summary>
        /// An Id of 0 marks a board that was never saved, so it is inserted with its cards;
        /// otherwise the board row and each card row are updated by their own Ids. A null board
        /// does nothing and leaves the cache valid.
        /// </summary>
        public void SavePlayTablet(PlayTablet tablet)
        {
            try
            {
                
                if (tablet != null)
                {
                    if (tablet.Id == 0)
                    {
                        // The insert must finish first because sqlite-net writes the new
                        // auto-increment key back into tablet.Id, which each card then copies. For
                        // example, a fresh board stored as row 7 gives all its cards TabletId 7.
                        databaseAsync.InsertAsync(tablet).Wait();
                        foreach (PlayTablet_PlayCard playCard in tablet.CardList)
                        {
                            playCard.TabletId = tablet.Id;
                            databaseAsync.InsertAsync(playCard).Wait();
                        }
                    }
                    else
                    {
                        databaseAsync.UpdateAsync(tablet).Wait();
                        foreach (PlayTablet_PlayCard playCard in tablet.CardList)
                        {
                            databaseAsync.UpdateAsync(playCard).Wait();
                        }
                    }
                    playTabletCacheValid = false;
                }
            }
            catch (Exception e)
            {
                Logger.Track_App_Exception(e.Message, false);
            }
        }

        /// <summary>
        /// Removes the board row and the card rows in its CardList, each matched by its own Id.
        /// </summary>
        public void DeletePlayTablet(PlayTablet tablet)
        {
            try
            {
                databaseAsync.DeleteAsync(tablet).Wait();
                foreach (PlayTablet_PlayCard tabletCard in tablet.CardList)
                {
                    databaseAsync.DeleteAsync(tabletCard).Wait();
                }
                playTabletCacheValid = false;
            }
            catch (Exception e)
            {
                Logger.Track_App_Exception(e.Message, false);
            }
        }

        /// <summary>
        /// Works from the id alone: it deletes the board row, then every card row whose TabletId
        /// matches, so the objects need not be loaded.
        /// </summary>
        public void DeletePlayTablet(int tabletId)
        {
            try
            {
                databaseAsync.ExecuteAsync(string.Format("DELETE FROM PlayTablet WHERE Id = {0}", tabletId)).Wait();
                databaseAsync.ExecuteAsync(string.Format("DELETE FROM PlayTablet_PlayCard WHERE TabletId = {0}", tabletId)).Wait();
                playTabletCacheValid = false;
            }
            catch (Exception e)
            {
                Logger.Track_App_Exception(e.Message, false);
            }
        }
    }

    /// <summary>
    /// One saved board; only Id and Created are columns, and its cards are stored as
    /// PlayTablet_PlayCard rows that point back through TabletId.
    /// </summary>
    public class PlayTablet
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        [Ignore]
        public List<PlayTablet_PlayCard> CardList { get; set; }

        public DateTime Created { get; set; }

        public PlayTablet() {}

        /// <summary>
        /// Takes the given list as is and leaves Created at its default; ClonePlayTablet sets
        /// Created afterward.
        /// </summary>
        public PlayTablet(int id, List<PlayTablet_PlayCard> cards)
        {
            this.Id = id;
            this.CardList = cards;
        }

        /// <summary>
        /// Builds a board from view cards and stamps Created with local time; passing id 0 makes
        /// SavePlayTablet insert it.
        /// </summary>
        public PlayTablet(int id, List<Loteria.Views.Card> cards)
        {
            this.Id = id;
            LoadCards(cards);
            Created = DateTime.Now;
        }

        public void LoadCards(List<Loteria.Views.Card> cards)
        {
            CardList = new List<PlayTablet_PlayCard>();
            for (int i = 0; i < cards.Count; ++i)
            {
                PlayTablet_PlayCard playCard = cards[i].GetPlayCard();
                CardList.Add(playCard);
            }
        }
    }

    /// <summary>
    /// One card placed on a board; TabletId is indexed non-uniquely because many rows share a
    /// board, and CardPos orders them.
    /// </summary>
    public class PlayTablet_PlayCard
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        [Indexed(Name = "TabletId", Unique = false)]
        public int TabletId { get; set; }
        public int CardId { get; set; }
        public int CardPos { get; set; }

        public PlayTablet_PlayCard() {}
        public PlayTablet_PlayCard(int primaryId, int tabletId, int cardId, int cardPos)
        {
            this.Id = primaryId;
            this.TabletId = tabletId;
            this.CardId = cardId;
            this.CardPos = cardPos;
        }
    }
}
