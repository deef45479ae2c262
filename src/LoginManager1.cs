/*
 * Drives a spaceship game's main menu, keeping money, skill levels, ship ownership and the chosen
 * ship in PlayerPrefs, with UI buttons calling its public methods to change them. Start restores
 * the saved ship type and level, replays the matching level handler, then commits it to the lobby
 * display through SelectedSpaceship and ChangeSpaceship. The level handlers show a preview and
 * call CheckBuying, which reads the ownership string and sets TheSelectedType and TheSelectedLVL;
 * BuyNowPressed later charges for that ship. Each purchase and upgrade writes PlayerPrefs first
 * and then starts SaveData, which posts a snapshot of those keys to a server. Update redraws money
 * and upgrade costs from PlayerPrefs every frame, and Start also posts a welcome text to a server
 * and then plays an MP3 downloaded from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LoginManager1 : MonoBehaviour
{
    /// <summary>
    /// Type and level of the ship whose buy state CheckBuying last matched. BuyNowPressed prices
    /// and marks the purchase from these, so CheckBuying must run for the shown ship before Buy is
    /// pressed.
    /// </summary>
    public int TheSelectedType;
    public int TheSelectedLVL;
    int CheckIfFail;
    ///////////////////////////////////////////////////
    public Text moneyText, moneyText2, messageText;
    /// <summary>
    /// audioSource plays the clip downloaded by DownloadAndPlayMP3; BGmusic carries the looping
    /// background track chosen through the music dropdown.
    /// </summary>
    public AudioSource audioSource, BGmusic;


    /// <summary>
    /// Index from the ship dropdown (0, 1 or 2), written by DropdownValueChanged. The LVL handlers
    /// use it to choose which preview to show and which type to check and store.
    /// </summary>
    public int SelectedSpaceshipType;
    int SelectedSpaceshipLVL;




    //Buy And Select Stuff
    public Button Select;
    /// <summary>
    /// CheckBuying flips Buy and Select so that only one of them is interactable for the previewed
    /// ship.
    /// </summary>
    public Button Buy;
    public Text SpaceshipDetailsS;
    public Text SpacehipLVL;
    public Text BuyText;
    //Buy And Select ends









    //Skilss Upgrade Stuff
    public Text DAMAGELVLt;
    /// <summary>
    /// Each skill has a pair of labels: the one ending in t shows the current level and the other
    /// shows the next upgrade cost. Update refreshes both every frame.
    /// </summary>
    public Text DAMAGELVLcoin;
    public Text MAXHPLVLt;
    public Text MAXHPLVLc;
    public Text LASERSPEEDLVLt;
    public Text LASERSPEEDLVLc;
    public Text SPEEDLVLt;
    public Text SPEEDLVLc;
    public Text ENERGYLVLt;
    public Text ENERGYLVLc;
    public Text RELODINGLVLt;
    public Text RELODINGLVLc;
    //Skilss Upgrade Stuff ends











    public GameObject ESC;
    /// <summary>
    /// These panels are switched by GoToSpaceshipSelection and SelectedSpaceship. Either the
    /// selection panel is shown alone, or the lobby, skills panel and start button are shown
    /// together.
    /// </summary>
    public GameObject SpaceshipSelection;
    public GameObject Lobby;
    public GameObject Skills;
    public GameObject LetsGoButton;

    /// <summary>
    /// Preview objects for the selection screen, one per type and level. Each LVL handler hides all
    /// eighteen and then activates at most one.
    /// </summary>
    public GameObject Serenity1, Serenity20, Serenity40, Serenity60, Serenity80, Serenity100;
    public GameObject Xwing1, Xwing20, Xwing40, Xwing60, Xwing80, Xwing100;
    public GameObject Yamato1, Yamato20, Yamato40, Yamato60, Yamato80, Yamato100;


    /// <summary>
    /// S-prefixed copies shown with the lobby. ChangeSpaceship activates the one matching the saved
    /// type and level.
    /// </summary>
    public GameObject SSerenity1, SSerenity20, SSerenity40, SSerenity60, SSerenity80, SSerenity100;
    public GameObject SXwing1, SXwing20, SXwing40, SXwing60, SXwing80, SXwing100;
    public GameObject SYamato1, SYamato20, SYamato40, SYamato60, SYamato80, SYamato100;
    public Text SpaceshipDetails;

    /// <summary>
    /// volumSlider sets the global AudioListener volume, while MusicVolumeSlider only sets
    /// BGmusic's volume. Each persists under its own PlayerPrefs key.
    /// </summary>
    [SerializeField]
    Slider volumSlider;
    [SerializeField]
    Slider MusicVolumeSlider;
    /// <summary>
    /// Ship type dropdown; its option index becomes SelectedSpaceshipType.
    /// </summary>
    public Dropdown dropdown;






    //Music Stuff 

    int selectedMusic = 0;

    /// <summary>
    /// Tracks for music dropdown entries 0 and 1, in that order.
    /// </summary>
    public AudioClip musicTrack1;
    public AudioClip musicTrack2;

    public TMP_Dropdown MusicDropdown;


    /// <summary>
    /// Restores the music volume (default 1) and the track index (default 1, the second clip) from
    /// PlayerPrefs, then starts playback. If the slider value changes here, the listener that Start
    /// attached earlier also fires and writes the pref back. The dropdown listener is added only
    /// after this call, so setting MusicDropdown.value does not re-enter SelectMusicTrack.
    /// </summary>
    public void LoadMusic()
    {
        MusicVolumeSlider.value = PlayerPrefs.GetFloat("MusicVolumeSlider", 1f);
        selectedMusic = PlayerPrefs.GetInt("SelectedMusic", 1);
        BGmusic.volume = MusicVolumeSlider.value;
        MusicDropdown.value = selectedMusic;
        PlaySelectedMusic();
    }




    /// <summary>
    /// Listener for MusicDropdown, registered at the end of Start; the index passed in is the
    /// chosen track.
    /// </summary>
    public void OnMusicDropdownValueChanged(int MusicNum)
    {
        SelectMusicTrack(MusicNum);
    }

    /// <summary>
    /// Plays the chosen track at once and persists it together with the current music volume.
    /// </summary>
    public void SelectMusicTrack(int trackNumber)
    {

        selectedMusic = trackNumber;
        PlaySelectedMusic();
        SaveMusic();
    }







    /// <summary>
    /// Maps selectedMusic to a clip: 0 gives musicTrack1 and 1 gives musicTrack2. Any other value
    /// keeps whatever clip BGmusic already holds. Calling Play on a source that is already playing
    /// restarts the clip from its beginning.
    /// </summary>
    void PlaySelectedMusic()
    {
        if (selectedMusic == 0)
        {
            BGmusic.clip = musicTrack1;
        }
        else if (selectedMusic == 1)
        {
            BGmusic.clip = musicTrack2;
        }

        BGmusic.loop = true; // Ensure the track loops
        BGmusic.Play();       // Play the selected music track
    }




    /// <summary>
    /// Writes both music settings and flushes PlayerPrefs to disk.
    /// </summary>
    public void SaveMusic()
    {
        PlayerPrefs.SetFloat("MusicVolumeSlider", MusicVolumeSlider.value);
        PlayerPrefs.SetInt("SelectedMusic", selectedMusic);
        PlayerPrefs.Save();
    }
    

    //Music Stuff ends












































    //Buy And Select Stuff
    private string MSGURL = "https://gamehost.example/tts/tts.php";
    /// <summary>
    /// Endpoint that receives the full progress snapshot posted by SaveData.
    /// </summary>
    string SaveDataURL = "https://gamehost.example/progress/SaveData.php";
    /// <summary>
    /// Default ownership table, used until the AllShipBuyChecker pref exists. Entries have the form
    /// type-level-bought and are separated by '*'. There are 18 entries covering types 0 to 2 at
    /// levels 1, 20, 40, 60, 80 and 100, and only type 0 at level 1 starts as bought. The trailing
    /// '*' leaves an empty last entry after Split.
    /// </summary>
    string AllShipBuyCheckerD = "0-1-1*0-20-0*0-40-0*0-60-0*0-80-0*0-100-0*1-1-0*1-20-0*1-40-0*1-60-0*1-80-0*1-100-0*2-1-0*2-20-0*2-40-0*2-60-0*2-80-0*2-100-0*";
    /// <summary>
    /// The price is level × 100: level 40 costs 4000, so a balance of 4500 becomes 500. Nothing
    /// happens when money is short. The purchase uses TheSelectedType and TheSelectedLVL, so it
    /// applies to whichever ship CheckBuying last matched.
    /// </summary>
    public void BuyNowPressed()
    {
        float money = PlayerPrefs.GetFloat("Money");
        if (money >= (TheSelectedLVL * 100))
        {
            PlayerPrefs.SetFloat("Money", money - (TheSelectedLVL * 100));
            // Reload the stored table so that earlier purchases are not overwritten by the default
            // string.
            string savedShipData = PlayerPrefs.GetString("AllShipBuyChecker");
            if (!string.IsNullOrEmpty(savedShipData))
            {
                AllShipBuyCheckerD = savedShipData; // Load saved data
            }

            string[] ships = AllShipBuyCheckerD.Split('*');
            int shipIndex = 0;

            // The index is type × 6 plus the level's position in 1, 20, 40, 60, 80, 100, which
            // matches the order of the default table. For example, type 1 at level 40 gives 6 + 2
            // = 8.
            if (TheSelectedType == 0 && TheSelectedLVL == 1)
            { shipIndex = 0; }
            else if (TheSelectedType == 0 && TheSelectedLVL == 20)
            { shipIndex = 1; }
            else if (TheSelectedType == 0 && TheSelectedLVL == 40)
            { shipIndex = 2; }
            else if (TheSelectedType == 0 && TheSelectedLVL == 60)
            { shipIndex = 3; }
            else if (TheSelectedType == 0 && TheSelectedLVL == 80)
            { shipIndex = 4; }
            else if (TheSelectedType == 0 && TheSelectedLVL == 100)
            { shipIndex = 5; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 1)
            { shipIndex = 6; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 20)
            { shipIndex = 7; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 40)
            { shipIndex = 8; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 60)
            { shipIndex = 9; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 80)
            { shipIndex = 10; }
            else if (TheSelectedType == 1 && TheSelectedLVL == 100)
            { shipIndex = 11; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 1)
            { shipIndex = 12; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 20)
            { shipIndex = 13; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 40)
            { shipIndex = 14; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 60)
            { shipIndex = 15; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 80)
            { shipIndex = 16; }
            else if (TheSelectedType == 2 && TheSelectedLVL == 100)
            { shipIndex = 17; }
            // Only the third field of that entry is rewritten. The table is joined back with the
            // same separators, so the trailing empty entry is kept.
            string[] info = ships[shipIndex].Split('-');
            info[2] = "1"; // Mark as bought
            ships[shipIndex] = string.Join("-", info);
            AllShipBuyCheckerD = string.Join("*", ships);


            PlayerPrefs.SetString("AllShipBuyChecker", AllShipBuyCheckerD);
            Debug.Log(AllShipBuyCheckerD + "Saved to prefs");
            // Refresh the buttons from the updated table, then push the new money and ownership to
            // the server.
            CheckBuying(TheSelectedLVL, TheSelectedType);
            StartCoroutine(SaveData());
        }
    }

    /// <summary>
    /// Scans each entry of the ownership table for the given type and level and sets the buttons: a
    /// bought ship can be selected, an unbought one can only be bought. Empty entries and entries
    /// without exactly three fields are skipped, and a non-numeric field makes int.Parse throw. If
    /// no entry matches, the buttons and the selected fields keep their previous state.
    /// </summary>
    public void CheckBuying(int theLVL, int theType)
    {
        string savedShipData = PlayerPrefs.GetString("AllShipBuyChecker");
        if (!string.IsNullOrEmpty(savedShipData))
        {
            AllShipBuyCheckerD = savedShipData; // Load saved data
        }

        // Split data into individual ship entries
        string[] ships = AllShipBuyCheckerD.Split('*');

        foreach (string ship in ships)
        {
            if (!string.IsNullOrEmpty(ship))
            {
                // Split each ship's data by '-'
                string[] info = ship.Split('-');

                // Extract the values for this ship
                if (info.Length == 3) // Ensure it has 3 elements: ShipType, ShipLVL, ShipBuyUnbuy
                {
                    int shipType = int.Parse(info[0]);
                    int shipLVL = int.Parse(info[1]);
                    int shipBuyStatus = int.Parse(info[2]);

                    // Check if this ship matches theType and theLVL
                    if (theType == shipType && shipLVL == theLVL)
                    {

                        Debug.Log($"type {shipType}-lvl {shipLVL}-buy {shipBuyStatus}");

                        // Check if the ship is bought
                        if (shipBuyStatus == 1)
                        {
                            // Ship is bought, change text and buttons
                            Select.interactable = true;
                            Buy.interactable = false;
                            BuyText.text = "Already Purchased";
                        }
                        else
                        {
                            // Ship is not bought
                            Buy.interactable = true;
                            Select.interactable = false;
                            // The shown price is the level followed by two zeros, so level 20
                            // shows 2000. This equals the TheSelectedLVL × 100 that BuyNowPressed
                            // charges.
                            BuyText.text = $"Buy Now \r\n{theLVL}00 Coins";
                        }

                        // Update selected ship parameters
                        TheSelectedType = shipType;
                        TheSelectedLVL = shipLVL;
                    }
                }
            }
        }
    }



    //Buy And Select Stuff ends



















    public void LVL1Pressed()
    {
        // Each LVL handler follows one pattern. It hides every preview so that at most one stays
        // visible, then shows that level's preview for the dropdown's type along with its details
        // text. It then refreshes the buy buttons and stores the type and level as choosechar and
        // SLVL. A type outside 0 to 2 leaves all previews hidden and the prefs unchanged.
        const int LEVEL1 = 1;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);

        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity1.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 1000 KM\r\nWeight : 500 Tone";
            // CheckBuying also sets TheSelectedType and TheSelectedLVL, which a following Buy
            // press relies on.
            CheckBuying(LEVEL1, 0);
            // ChangeSpaceship, SaveData and Start read these two prefs as the current ship.
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL1);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing1.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 1200 KM\r\nWeight : 600 Tone";
            CheckBuying(LEVEL1, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL1);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato1.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 2000 KM\r\nWeight : 1000 Tone";
            CheckBuying(LEVEL1, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL1);
        }
    }

    public void LVL20Pressed()
    {
        // Same steps as LVL1Pressed for level 20, which BuyNowPressed prices at 2000 coins.
        const int LEVEL20 = 20;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);
        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity20.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 1500 KM\r\nWeight : 800 Tone";
            CheckBuying(LEVEL20, 0);
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL20);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing20.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 1200 KM\r\nWeight : 900 Tone";
            CheckBuying(LEVEL20, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL20);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato20.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 3000 KM\r\nWeight : 1500 Tone";
            CheckBuying(LEVEL20, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL20);
        }
    }

    public void LVL40Pressed()
    {
        // Same steps as LVL1Pressed for level 40, priced at 4000 coins.
        const int LEVEL40 = 40;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);
        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity40.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 1900 KM\r\nWeight : 1000 Tone";
            CheckBuying(LEVEL40, 0);
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL40);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing40.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 1600 KM\r\nWeight : 1100 Tone";
            CheckBuying(LEVEL40, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL40);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato40.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 4000 KM\r\nWeight : 2500 Tone";
            CheckBuying(LEVEL40, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL40);
        }
    }

    public void LVL60Pressed()
    {
        // Same steps as LVL1Pressed for level 60, priced at 6000 coins.
        const int LEVEL60 = 60;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);
        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity60.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 2000 KM\r\nWeight : 1800 Tone";
            CheckBuying(LEVEL60, 0);
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL60);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing60.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 1800 KM\r\nWeight : 1300 Tone";
            CheckBuying(LEVEL60, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL60);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato60.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 5000 KM\r\nWeight : 3000 Tone";
            CheckBuying(LEVEL60, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL60);
        }
    }

    public void LVL80Pressed()
    {
        // Same steps as LVL1Pressed for level 80, priced at 8000 coins.
        const int LEVEL80 = 80;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);
        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity80.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 4000 KM\r\nWeight : 4000 Tone";
            CheckBuying(LEVEL80, 0);
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL80);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing80.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 2000 KM\r\nWeight : 1500 Tone";
            CheckBuying(LEVEL80, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL80);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato80.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 6000 KM\r\nWeight : 3500 Tone";
            CheckBuying(LEVEL80, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL80);
        }
    }

    public void LVL100Pressed()
    {
        // Same steps as LVL1Pressed for level 100, priced at 10000 coins.
        const int LEVEL100 = 100;

        Serenity1.SetActive(false);
        Serenity20.SetActive(false);
        Serenity40.SetActive(false);
        Serenity60.SetActive(false);
        Serenity80.SetActive(false);
        Serenity100.SetActive(false);

        Xwing1.SetActive(false);
        Xwing20.SetActive(false);
        Xwing40.SetActive(false);
        Xwing60.SetActive(false);
        Xwing80.SetActive(false);
        Xwing100.SetActive(false);

        Yamato1.SetActive(false);
        Yamato20.SetActive(false);
        Yamato40.SetActive(false);
        Yamato60.SetActive(false);
        Yamato80.SetActive(false);
        Yamato100.SetActive(false);
        SelectedSpaceshipLVL = 1;
        if (SelectedSpaceshipType == 0)
        {
            Serenity100.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Serenity\r\nLength : 8000 KM\r\nWeight : 6500 Tone";
            CheckBuying(LEVEL100, 0);
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", LEVEL100);
        }
        if (SelectedSpaceshipType == 1)
        {
            Xwing100.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: X-wing\r\nLength : 3000 KM\r\nWeight : 2500 Tone";
            CheckBuying(LEVEL100, 1);
            PlayerPrefs.SetFloat("choosechar", 1);
            PlayerPrefs.SetFloat("SLVL", LEVEL100);
        }
        if (SelectedSpaceshipType == 2)
        {
            Yamato100.SetActive(true);
            SpaceshipDetails.text = "Spaceship Name: Yamato\r\nLength : 7000 KM\r\nWeight : 4500 Tone";
            CheckBuying(LEVEL100, 2);
            PlayerPrefs.SetFloat("choosechar", 2);
            PlayerPrefs.SetFloat("SLVL", LEVEL100);
        }
    }

    /// <summary>
    /// Sets the volume of all audio through the global AudioListener and records the slider value.
    /// Save itself does not flush PlayerPrefs to disk.
    /// </summary>
    public void ChangeVolume()
    {
        AudioListener.volume = volumSlider.value;
        Save();
    }

    public void Save()
    {
        PlayerPrefs.SetFloat("volumSlider", volumSlider.value);
    }

    public void Load()
    {
        // The default of 1 means full volume on a first run. Only the slider moves here;
        // AudioListener.volume itself is changed only by ChangeVolume.
        volumSlider.value = PlayerPrefs.GetFloat("volumSlider", 1f);
    }

    public void gotoESC()
    {
        ESC.SetActive(true);
    }

    public void backfromESC()
    {
        ESC.SetActive(false);
    }
    public void ExitGame()
    {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }

    public void GoToSpaceshipSelection()
    {
        // Switches to the selection screen, hiding the lobby, skills panel, start button and
        // escape menu.
        Lobby.SetActive(false);
        Skills.SetActive(false);
        LetsGoButton.SetActive(false);
        SpaceshipSelection.SetActive(true);
        ESC.SetActive(false);
    }



    public void SelectedSpaceship()
    {
        // Confirms the previewed ship and returns to the lobby. It uploads progress, including the
        // choosechar and SLVL just written by a LVL handler, then redraws the lobby ship from
        // those prefs.
        Lobby.SetActive(true);
        Skills.SetActive(true);
        LetsGoButton.SetActive(true);
        SpaceshipSelection.SetActive(false);
        ESC.SetActive(false);
        StartCoroutine(SaveData());
        ChangeSpaceship();
    }

    private void DropdownValueChanged(Dropdown change)
    {
        // Keeps SelectedSpaceshipType equal to the dropdown index. The preview is not refreshed
        // here, so the new type appears on the next LVL handler call.
        int selectedIndex = change.value;
        string selectedOption = change.options[selectedIndex].text;

        SelectedSpaceshipType = selectedIndex;
    }

    void Start()
    {
        // The listener is added before the saved value is assigned, so setting dropdown.value
        // below also goes through it when the value changes. The direct call afterwards covers the
        // case where the value is unchanged and no event fires.
        dropdown.onValueChanged.AddListener(delegate {
            DropdownValueChanged(dropdown);
        });
        // choosechar is stored as a float, so flooring turns it back into a dropdown index. A
        // missing key gives 0.
        int SpaceshipTYPE = Mathf.FloorToInt(PlayerPrefs.GetFloat("choosechar"));
        dropdown.value = SpaceshipTYPE;
        DropdownValueChanged(dropdown);








        Load();
        //Loadmusics

        float savedMusicVol = PlayerPrefs.GetFloat("MusicVolumeSlider", 0);
        // A missing music volume pref gives 0 here. LoadMusic, at the end of Start, reads the same
        // key again with a default of 1.
        MusicVolumeSlider.value = savedMusicVol;
        BGmusic.volume = savedMusicVol;

        // From here on, any slider change sets the music volume and flushes it to PlayerPrefs at
        // once.
        MusicVolumeSlider.onValueChanged.AddListener((float value) =>
        {
            BGmusic.volume = value;
            PlayerPrefs.SetFloat("MusicVolumeSlider", value);
            PlayerPrefs.Save();
        });



























        Lobby.SetActive(true);
        Skills.SetActive(true);
        LetsGoButton.SetActive(true);
        SpaceshipSelection.SetActive(false);
        ESC.SetActive(false);
        // The welcome text is sent to the server in the background and shown in messageText at
        // once. The coroutine replaces messageText only if its request fails.
        string PlayerName = PlayerPrefs.GetString("PlayerName");
        StartCoroutine(SaveCurrentText("Welcome " + PlayerName));
        UpdateMessage("Welcome " + PlayerName);
        // GetFloat returns 0 when the key is missing, so a first run starts at level 1.
        if (PlayerPrefs.GetFloat("SLVL") == 0)
        {
            PlayerPrefs.SetFloat("SLVL", 1);
        }

        // The handlers store whole level numbers, so exact float comparison matches at most one
        // branch. Each branch previews the saved ship and then commits it, which also starts a
        // progress upload. A value outside the six levels skips both steps.
        float SLVL = PlayerPrefs.GetFloat("SLVL");
        SpacehipLVL.text = SLVL.ToString();
        // This copy happens before the level handler updates SpaceshipDetails; ChangeSpaceship
        // copies the text again afterwards.
        SpaceshipDetailsS.text = SpaceshipDetails.text;
        if (SLVL == 1)
        {
            LVL1Pressed();
            SelectedSpaceship();
        }
        if (SLVL == 20)
        {
            LVL20Pressed();
            SelectedSpaceship();
        }
        if (SLVL == 40)
        {
            LVL40Pressed();
            SelectedSpaceship();
        }
        if (SLVL == 60)
        {
            LVL60Pressed();
            SelectedSpaceship();
        }
        if (SLVL == 80)
        {
            LVL80Pressed();
            SelectedSpaceship();
        }
        if (SLVL == 100)
        {
            LVL100Pressed();
            SelectedSpaceship();
        }

        // Runs after the ship restore, so the music dropdown listener added below is not yet
        // attached when LoadMusic sets the dropdown.
        LoadMusic(); //Loadmusics

        // Add listener to dropdown
        MusicDropdown.onValueChanged.AddListener(OnMusicDropdownValueChanged);
    }


    /// <summary>
    /// Shows the lobby ship from the saved prefs rather than from the dropdown. All eighteen S
    /// objects are hidden, then the one matching choosechar and SLVL is activated. With no SLVL
    /// saved, it falls back to type 0 at level 1, and a pair outside the table leaves all of them
    /// hidden. For example, choosechar 2 with SLVL 60 activates SYamato60.
    /// </summary>
    public void ChangeSpaceship()
    {
        SSerenity1.SetActive(false);
        SSerenity20.SetActive(false);
        SSerenity40.SetActive(false);
        SSerenity60.SetActive(false);
        SSerenity80.SetActive(false);
        SSerenity100.SetActive(false);

        SXwing1.SetActive(false);
        SXwing20.SetActive(false);
        SXwing40.SetActive(false);
        SXwing60.SetActive(false);
        SXwing80.SetActive(false);
        SXwing100.SetActive(false);

        SYamato1.SetActive(false);
        SYamato20.SetActive(false);
        SYamato40.SetActive(false);
        SYamato60.SetActive(false);
        SYamato80.SetActive(false);
        SYamato100.SetActive(false);

        if (PlayerPrefs.GetFloat("SLVL") == 0)
        {
            PlayerPrefs.SetFloat("choosechar", 0);
            PlayerPrefs.SetFloat("SLVL", 1);
        }

        float CSHIP = PlayerPrefs.GetFloat("choosechar");
        float SLVL = PlayerPrefs.GetFloat("SLVL");
        SpacehipLVL.text = SLVL.ToString();
        SpaceshipDetailsS.text = SpaceshipDetails.text;
        if (CSHIP == 0 && SLVL == 1)
        {
            SSerenity1.SetActive(true);
        }
        if (CSHIP == 0 && SLVL == 20)
        {
            SSerenity20.SetActive(true);
        }
        if (CSHIP == 0 && SLVL == 40)
        {
            SSerenity40.SetActive(true);
        }
        if (CSHIP == 0 && SLVL == 60)
        {
            SSerenity60.SetActive(true);
        }
        if (CSHIP == 0 && SLVL == 80)
        {
            SSerenity80.SetActive(true);
        }
        if (CSHIP == 0 && SLVL == 100)
        {
            SSerenity100.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 1)
        {
            SXwing1.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 20)
        {
            SXwing20.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 40)
        {
            SXwing40.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 60)
        {
            SXwing60.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 80)
        {
            SXwing80.SetActive(true);
        }
        if (CSHIP == 1 && SLVL == 100)
        {
            SXwing100.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 1)
        {
            SYamato1.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 20)
        {
            SYamato20.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 40)
        {
            SYamato40.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 60)
        {
            SYamato60.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 80)
        {
            SYamato80.SetActive(true);
        }
        if (CSHIP == 2 && SLVL == 100)
        {
            SYamato100.SetActive(true);
        }
    }
    void Update()
    {
        // Re-reads PlayerPrefs every frame, so the money and upgrade labels follow changes made by
        // any method without explicit refresh calls. Escape only opens the escape panel; closing
        // it goes through backfromESC.
        float SLVL = PlayerPrefs.GetFloat("SLVL");

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ESC.SetActive(true);
        }
        float money = PlayerPrefs.GetFloat("Money");
        // F1 formats with one decimal, so 1250 is shown as 1250.0.
        moneyText.text = money.ToString("F1");
        moneyText2.text = money.ToString("F1");


        //Skilss Upgrade Stuff

        float DAMAGELVL = PlayerPrefs.GetFloat("DAMAGELVL");
        // The upgrade cost starts at 20 and grows by 10 per level, so level 0 costs 20 and level 3
        // costs 50. The Add methods below use the same formula, so each label matches what is
        // charged.
        float DAMAGELVL_money = 20 + DAMAGELVL * 10;
        DAMAGELVLt.text = DAMAGELVL.ToString();
        DAMAGELVLcoin.text = DAMAGELVL_money.ToString();


        float MAXHPLVL = PlayerPrefs.GetFloat("MAXHPLVL");
        float MAXHPLVL_money = 20 + MAXHPLVL * 10;
        MAXHPLVLt.text = MAXHPLVL.ToString();
        MAXHPLVLc.text = MAXHPLVL_money.ToString();

        float LASERSPEEDLVL = PlayerPrefs.GetFloat("LASERSPEEDLVL");
        float LASERSPEEDLVL_money = 20 + LASERSPEEDLVL * 10;
        LASERSPEEDLVLt.text = LASERSPEEDLVL.ToString();
        LASERSPEEDLVLc.text = LASERSPEEDLVL_money.ToString();


        float SPEEDLVL = PlayerPrefs.GetFloat("SPEEDLVL");
        float SPEEDLVL_money = 20 + SPEEDLVL * 10;
        SPEEDLVLt.text = SPEEDLVL.ToString();
        SPEEDLVLc.text = SPEEDLVL_money.ToString();


        float ENERGYLVL = PlayerPrefs.GetFloat("ENERGYLVL");
        float ENERGYLVL_money = 20 + ENERGYLVL * 10;
        ENERGYLVLt.text = ENERGYLVL.ToString();
        ENERGYLVLc.text = ENERGYLVL_money.ToString();


        float RELODINGLVL = PlayerPrefs.GetFloat("RELODINGLVL");
        float RELODINGLVL_money = 20 + RELODINGLVL * 10;
        RELODINGLVLt.text = RELODINGLVL.ToString();
        RELODINGLVLc.text = RELODINGLVL_money.ToString();
        //Skilss Upgrade Stuff ends

    }

    public void ChangeScene()
    {
        SceneManager.LoadScene(2);
    }


    //Skilss Upgrade Stuff
    public void AddDAMAGELVL()
    {
        // Each upgrade method charges 20 + level × 10 coins when affordable, raises that level by
        // one and uploads progress; with too little money nothing changes. For example, at
        // DAMAGELVL 2 with 45 coins, 40 is charged and 5 remain.
        float money = PlayerPrefs.GetFloat("Money");
        float DAMAGELVL = PlayerPrefs.GetFloat("DAMAGELVL");
        float DAMAGELVL_money = 20 + DAMAGELVL * 10;
        if (money >= DAMAGELVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - DAMAGELVL_money);
            PlayerPrefs.SetFloat("DAMAGELVL", DAMAGELVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void AddLASERLVL()
    {
        float money = PlayerPrefs.GetFloat("Money");
        // LASERLVL is a separate key from LASERSPEEDLVL. SaveData uploads it, while Update shows
        // no label for it.
        float LASERLVL = PlayerPrefs.GetFloat("LASERLVL");
        float LASERLVL_money = 20 + LASERLVL * 10;
        if (money >= LASERLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - LASERLVL_money);
            PlayerPrefs.SetFloat("LASERLVL", LASERLVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void AddMAXHPLVL()
    {
        float money = PlayerPrefs.GetFloat("Money");
        float MAXHPLVL = PlayerPrefs.GetFloat("MAXHPLVL");
        float MAXHPLVL_money = 20 + MAXHPLVL * 10;
        if (money >= MAXHPLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - MAXHPLVL_money);
            PlayerPrefs.SetFloat("MAXHPLVL", MAXHPLVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void LASERSPEEDLVL()
    {
        // LASERSPEEDLVL, SPEEDLVL, ENERGYLVL and RELODINGLVL follow the same charge-then-save
        // pattern, each for its own key.
        float money = PlayerPrefs.GetFloat("Money");
        float LASERSPEEDLVL = PlayerPrefs.GetFloat("LASERSPEEDLVL");
        float LASERSPEEDLVL_money = 20 + LASERSPEEDLVL * 10;
        if (money >= LASERSPEEDLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - LASERSPEEDLVL_money);
            PlayerPrefs.SetFloat("LASERSPEEDLVL", LASERSPEEDLVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void SPEEDLVL()
    {
        float money = PlayerPrefs.GetFloat("Money");
        float SPEEDLVL = PlayerPrefs.GetFloat("SPEEDLVL");
        float SPEEDLVL_money = 20 + SPEEDLVL * 10;
        if (money >= SPEEDLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - SPEEDLVL_money);
            PlayerPrefs.SetFloat("SPEEDLVL", SPEEDLVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void ENERGYLVL()
    {
        float money = PlayerPrefs.GetFloat("Money");
        float ENERGYLVL = PlayerPrefs.GetFloat("ENERGYLVL");
        float ENERGYLVL_money = 20 + ENERGYLVL * 10;
        if (money >= ENERGYLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - ENERGYLVL_money);
            PlayerPrefs.SetFloat("ENERGYLVL", ENERGYLVL + 1);
            StartCoroutine(SaveData());
        }
    }

    public void RELODINGLVL()
    {
        float money = PlayerPrefs.GetFloat("Money");
        float RELODINGLVL = PlayerPrefs.GetFloat("RELODINGLVL");
        float RELODINGLVL_money = 20 + RELODINGLVL * 10;
        if (money >= RELODINGLVL_money)
        {
            PlayerPrefs.SetFloat("Money", money - RELODINGLVL_money);
            PlayerPrefs.SetFloat("RELODINGLVL", RELODINGLVL + 1);
            StartCoroutine(SaveData());
        }
    }
    //Skilss Upgrade Stuff ends





    private IEnumerator SaveData()
    {

        // Every progress key is read as the coroutine starts, before the first yield, so the
        // upload reflects the state at the moment of the triggering call. Missing float keys are
        // sent as 0 and a missing ownership string as empty.
        string name = PlayerPrefs.GetString("PlayerName");


        float CSHIP = PlayerPrefs.GetFloat("choosechar");
        float CSLVL = PlayerPrefs.GetFloat("SLVL");
        float Money = PlayerPrefs.GetFloat("Money");
        float LASERLVL = PlayerPrefs.GetFloat("LASERLVL");
        float MAXHPLVL = PlayerPrefs.GetFloat("MAXHPLVL");
        float SPEEDLVL = PlayerPrefs.GetFloat("SPEEDLVL");
        float LASERSPEEDLVL = PlayerPrefs.GetFloat("LASERSPEEDLVL");
        float DAMAGELVL = PlayerPrefs.GetFloat("DAMAGELVL");
        float ENERGYLVL = PlayerPrefs.GetFloat("ENERGYLVL");
        float RELODINGLVL = PlayerPrefs.GetFloat("RELODINGLVL");
        string allShipBuyChecker = PlayerPrefs.GetString("AllShipBuyChecker");

        Debug.Log(name + Money.ToString() + LASERLVL.ToString() + MAXHPLVL.ToString() + SPEEDLVL.ToString() + LASERSPEEDLVL.ToString() + DAMAGELVL.ToString() +
             ENERGYLVL.ToString() + RELODINGLVL.ToString() + allShipBuyChecker + "Saved to phpmyadmin");

        WWWForm form = new WWWForm();

        // Numbers are sent as strings in the current culture's float format, and the player name
        // travels as PNPost.
        form.AddField("choosechar", CSHIP.ToString());
        form.AddField("SLVL", CSLVL.ToString());
        form.AddField("money", Money.ToString());
        form.AddField("LASERLVL", LASERLVL.ToString());
        form.AddField("MAXHPLVL", MAXHPLVL.ToString());
        form.AddField("SPEEDLVL", SPEEDLVL.ToString());
        form.AddField("LASERSPEEDLVL", LASERSPEEDLVL.ToString());
        form.AddField("DAMAGELVL", DAMAGELVL.ToString());
        form.AddField("ENERGYLVL", ENERGYLVL.ToString());
        form.AddField("PNPost", name);
        form.AddField("RELODINGLVL", RELODINGLVL.ToString());
        form.AddField("AllShipBuyChecker", allShipBuyChecker);

        // The using block disposes of the request once the response arrives. A failure is only
        // logged, and the local PlayerPrefs keep their values either way. Overlapping calls each
        // send their own snapshot.
        using (UnityWebRequest www = UnityWebRequest.Post(SaveDataURL, form))
        {

            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Saved to PHP done");
            }
            else
            {
                Debug.Log("Error Saved to PHP doneError: " + www.error);

            }
        }
    }

    void UpdateMessage(string message)
    {
        // The null check lets the method run when no message label is assigned.
        if (messageText != null)
        {
            messageText.text = message;
        }
    }

    /// <summary>
    /// Posts the text as the field msg. On success it downloads from a fixed MP3 address and plays
    /// that file, so the sound is whatever the server holds there at download time. On failure the
    /// error replaces the welcome text.
    /// </summary>
    IEnumerator SaveCurrentText(string txt)
    {
        WWWForm form = new WWWForm();
        form.AddField("msg", txt);

        using (UnityWebRequest www = UnityWebRequest.Post(MSGURL, form))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                // Play the MP3 using AudioSource
                StartCoroutine(DownloadAndPlayMP3("https://gamehost.example/tts/output.mp3"));
            }
            else
            {
                UpdateMessage("Error: " + www.error);

            }
        }

    }

    /// <summary>
    /// Decodes the response as MPEG audio. On success the clip replaces audioSource's current clip
    /// and plays; on failure only an error is logged.
    /// </summary>
    IEnumerator DownloadAndPlayMP3(string url)
    {
        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.MPEG))
        {
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError(www.error);
            }
            else
            {
                AudioClip audioClip = DownloadHandlerAudioClip.GetContent(www);
                audioSource.clip = audioClip;
                audioSource.Play();
            }
        }
    }
}
