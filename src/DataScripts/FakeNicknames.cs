/*
 * Hands out random display names from a fixed table and tries to avoid repeats across calls.
 * GetRandomName draws up to ten random indexes and stops at the first one not yet recorded in the
 * static _nameIndexes. It records that index and returns its name. If all ten draws hit used
 * indexes, it returns the last drawn name anyway, so that name is a repeat. Used indexes are never
 * cleared here, so repeats become more likely as more names are handed out.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DataScripts {
    public class FakeNicknames {
        /// <summary>
        /// Indexes already returned; this static state is shared by every caller.
        /// </summary>
        private static readonly List<int> _nameIndexes = new List<int>();

        /// <summary>
        /// Some strings appear more than once, such as "bradford" and "carole", so distinct indexes
        /// can still give the same name.
        /// </summary>
        private static readonly string[] Names = { "Des", "Troy", "Er", "Lol12", "KamToMe", "OMG", "Trelele", "Porvi", "Korti",
            "Posssssssss1",
            "20PR12PS", "qweasd", "Qryua", "llllls", "Kalsdm", "plaplanla", "AaAaaaAAa", "vverlo", "PPPR",
            "Asdasccccc", "10skasdm", "canyourise", "vertigo", "supertap", "dontgothere", "liker", "lover",
            "suicideking23", "_LOLbehind", "lolly", "2056", "rase", "folloutt2090", "reachthegate", "authentic",
            "swallow_black",
            "johnsnow", "khalesi", "open the gates", "run you fools", "follow me", "don’t push me",
            "can you push me", "MeH", "Jack-Johnson", "Dokimatobs", "Yurie_Komachow_201", "1984",
            "56aBnoKar", "SevillaKing", "RealMoscow", "Rofroot", "no problem", "fishenmock", "Poor_Follower", "isoco",
            "come with me", "HaHaHa!", "Join me",
            "Diceralkow", "M_epitar", "Moon_Sky", "PeopleOff", "Kill meeeee", "come onnnnnnn…", "see what you see",
            "oMg_clash", "1826_sogood", "Looper_king", "favorite", "iceCream", "LipStick", "Jully", "Jane28",
            "GirlsPower", "JohnyBoy", "Rose_00",
            "Lost :)", "Look at the _Mirror", "Sooooo Goood", "marietta", "maurice", "lilly", "samyra", "sullivan",
            "suzie", "tryphena", "victoria", "wilson",
            "zebedee", "billy", "elsey", "betsy", "betty", "diana", "daphie", "ford", "Triewen", "Braeron", "Kaliviel",
            "Ethalir", "Pema",
            "Gardolath", "Doani", "Kayrien", "Velatram", "absalom", "delphia", "adele", "adelphia", "alexander",
            "alex", "alexandra", "alexis", "lexi", "algernon", "algy", "armanda", "mandy", "audrey",
            "august", "rilly", "orilla", "aurilla", "riah", "barby", "barnabas", "beatrice", "delia", "jamie",
            "bennie", "birdie", "bertie", "bethena", "bob", "rob", "bobby", "bradford", "bryan", "calista", "candy",
            "carmellia", "mellia", "carol", "carrie", "carole", "cassandra", "caswell", "kathy", "lena", "trina",
            "cathleen", "cedric",
            "ricky", "celeste", "celinda", "cheryl", "sheryl", "chloe", "montgomery", "myrt", "mert", "deedee",
            "napoleon", "nappy", "leon", "newton", "nicholas", "nicodemus",
            "obadiah", "dyer", "octavia", "cyphorus", "osaforus", "orlando", "otis", "oswald", "pandora", "patrick",
            "polly", "paul", "paula", "pelegrine", "melly", "milly", "mellie",
            "persephone", "peter", "pete", "josephine", "pheriba", "philander", "pocahontas", "posthuma", "prudence",
            "ramona", "raymond", "reggie", "tobias", "bias", "toby", "trix", "walter", "wally", "walt",
            "winton", "yulan", "zachariah", "hopkins", "hopp", "hop", "george", "jorge", "dotha", "dennison", "danny",
            "charity", "alfred", "alfonse", "sandy", "anastasia",
            "angela", "archilles", "arie", "appoline", "arry", "bella", "asenath", "azariah", "bartholomew", "bart",
            "basil", "barney", "bernard", "bezaleel", "william", "robert",
            "bradford", "brady", "biddy", "bridgie", "calvin", "calpurnia", "candace", "cammie", "carolann", "cassie",
            "carole", "chat", "charlie", "addme",
            "chris", "tina", "christy", "corey", "coco", "cordy", "nelly", "cornelius", "niel", "corny", "swene",
            "ellie", "dorothea", "doda", "dora", "dotty", "dot",
            "ebenezer", "ebbie", "eben", "eduardo", "eddie", "edwina", "edwin", "eliphalel", "life", "nellie", "nell",
            "helen", "ellender", "ellswood", "elmira", "zeph", "webster", "vincent", "vanessa",
            "sigfrid" };

        public static string GetRandomName() {
            var randIndex = 0;
            // Caps the loop at ten draws so it ends even when every index is used.
            var deadLockCount = 10;

            do {
                // The int overload of Random.Range excludes the upper bound, so the index runs
                // from 0 to Names.Length - 1.
                randIndex = Random.Range(0, Names.Length);
                if (!_nameIndexes.Contains(randIndex)) {
                    _nameIndexes.Add(randIndex);
                    break;
                }

                // Example: with 95% of indexes used, all ten draws miss about 60% of the time
                // (0.95^10).
                deadLockCount--;
            } while (deadLockCount > 0);

            // After ten misses this is the tenth drawn index; it is already recorded and is not
            // added again.
            return Names[randIndex];
        }
    }
}
