/*
 * Runs the in-app purchase shop for two products: a permanent unlock and a consumable pack that
 * adds Undos, Lights and Dynamite. Start builds a table with a heading row and one row per
 * product, plus a status label, the shared items panel and a Back button. It then requests a
 * catalogue refresh. Every frame, Update polls LoIapService and advances the ShopState machine on
 * dirty or error flags. A refresh first syncs the unlock ticket, then consumes any pending pack
 * tickets before reaching IdleDisplay, and a purchase returns through the same consume or unlock
 * path. On any failure the shop enters IdleError and opens ShopErrorDialog as the foreground task.
 */
using System;
using System.Collections.Generic;
using Sce.PlayStation.Core;
using Sce.PlayStation.Core.Graphics;
using Sce.PlayStation.Core.Input;
using Sce.PlayStation.Core.Environment;
using Sce.PlayStation.Core.Services;
using Local;
using Local.UI;
using Local.Renderer;
using Local.Sounds;

namespace PsmGame
{
    class ShopScreen : LoTaskBase
    {
        /// <summary>
        /// Store product identifiers passed to LoIapService; all product lookups, purchases and
        /// consumes in this class use one of these two.
        /// </summary>
        private static readonly string c_unlockProductId = "MG0001";
        private static readonly string c_coinProductId = "MG0002";

        private LoRendererInterface m_renderer;
        private LoSoundSystemInterface m_soundSystem;
        private GameContext m_gameContext;
        private GameResources m_resources;
        private UIPanel m_panel;
        private UIPanel m_itemsPanel;
        private UIButton m_backButton;
        private ButtonInputHelper m_buttonInput;

        private UIPanel m_mainPanel;
        private UILabel m_statusLabel;

        private UITable m_table;
        private List <UITableRow> m_rows;
        private UILabel m_unlockDescriptionLabel;
        private UILabel m_unlockPriceLabel;
        private UIButton m_purchaseUnlockButton;
        private UILabel m_coinDescriptionLabel;
        private UILabel m_coinPriceLabel;
        private UIButton m_purchaseCoinButton;

        /// <summary>
        /// Only IdleDisplay accepts purchase presses; the Wait states advance only when
        /// LoIapService reports a dirty state.
        /// </summary>
        private ShopState m_state;
        /// <summary>
        /// Records which product the pending purchase was for, so that the WaitBuying branch of
        /// Update can tell a pack, which must be consumed, from the unlock.
        /// </summary>
        private string m_purchaseProductId;
        /// <summary>
        /// The pack's ticket count just before a consume request; OnConsumeFinish compares the new
        /// count against it.
        /// </summary>
        private int m_originalTicketCount;

        public ShopScreen ()
        {
            // NullTask is the default target, so Back leads to NullTask unless the opener sets
            // this property.
            OriginatingTask = LoTaskManager.NullTask;
        }

        /// <summary>
        /// ShopErrorDialog also reads this property to decide where to go after an error.
        /// </summary>
        public int OriginatingTask { get; set; }

        public void Initialise (LoRendererInterface renderer,
                                LoSoundSystemInterface soundSystem,
                                GameContext gameContext)
        {
            m_renderer = renderer;
            m_soundSystem = soundSystem;
            m_gameContext = gameContext;
            m_resources = gameContext.GameResources;
        }

        public void Shutdown ()
        {
            m_renderer = null;
            m_soundSystem = null;
            m_gameContext = null;
            m_resources = null;
        }

        private void CreateBackPanel ()
        {
            UIPanel panel = m_panel.CreateAddChild<UIPanel> ("back_panel");
            panel.Width = m_panel.Width;
            panel.Height = m_panel.Height;

            m_backButton = panel.CreateAddChild<UIButton> ("back");
            m_backButton.Configure (m_renderer,
                                    m_resources.MediumBoldFont,
                                    Locale.Strings.ButtonBack);

            UIFlowLayout layout = new UIFlowLayout ();
            layout.SetHorizontalAlignment (UIHorizontalAlignment.Left);
            layout.SetVerticalAlignment (UIVerticalAlignment.Bottom);
            panel.Layout = layout;
        }

        /// <summary>
        /// Each heading cell is a button with a border colour on its outer panel and a fill on its
        /// inner panel, so the headings match the action buttons in style.
        /// </summary>
        private UITableRow CreateHeadingRow (UITable table,
                                  LoFont font,
                                  float[] borderColor,
                                  float[] backgroundColor,
                                  float[] textColor,
                                  string col0,
                                  string col1,
                                  string col2)
        {
            UITableRow row = table.CreateAddRow ();
            row.VerticalAlignment = UIVerticalAlignment.Middle;

            UIButton button0 = row.CreateAddButton (m_renderer, font, textColor, col0);
            button0.Background = borderColor;
            button0.InnerPanel.Background = backgroundColor;

            UIButton button1 = row.CreateAddButton (m_renderer, font, textColor, col1);
            button1.Background = borderColor;
            button1.InnerPanel.Background = backgroundColor;

            UIButton button2 = row.CreateAddButton (m_renderer, font, textColor, col2);
            button2.Background = borderColor;
            button2.InnerPanel.Background = backgroundColor;

            return row;
        }

        /// <summary>
        /// Passes the two labels and the button back through out parameters so that CreateMainPanel
        /// can store them in fields and fill them in later from product data.
        /// </summary>
        private UITableRow CreateRow (UITable table,
                                      LoFont descriptionFont,
                                      LoFont priceFont,
                                      LoFont buttonFont,
                                      float[] buttonBorderColor,
                                      float[] buttonBackgroundColor,
                                      float[] buttonTextColor,
                                      float[] labelTextColor,
                                      string col0,
                                      string col1,
                                      string col2,
                                      out UILabel col0Label,
                                      out UILabel col1Label,
                                      out UIButton col2Button)
        {
            UITableRow row = table.CreateAddRow ();
            row.VerticalAlignment = UIVerticalAlignment.Middle;

            col0Label = row.CreateAddLabel (m_renderer, descriptionFont, labelTextColor, col0);
            col0Label.HorizontalAlignment = UIHorizontalAlignment.Left;
            col0Label.Margin = 12;

            col1Label = row.CreateAddLabel (m_renderer, priceFont, labelTextColor, col1);
            col1Label.HorizontalAlignment = UIHorizontalAlignment.Middle;
            // Setting both MaxWidth and MinWidth to the width of the initial text fixes the price
            // column at the width of the sample string. Real prices written later therefore do not
            // resize the column.
            col1Label.MaxWidth = col1Label.Width;
            col1Label.Margin = 12;
            col1Label.MinWidth = col1Label.Width;

            col2Button = row.CreateAddButton (m_renderer, buttonFont, buttonTextColor, col2);
            col2Button.Background = buttonBorderColor;
            col2Button.InnerPanel.Background = buttonBackgroundColor;

            return row;
        }

        private void CreateMainPanel ()
        {
            m_mainPanel = m_panel.CreateAddChild<UIPanel> ("main_panel");
            m_mainPanel.Width = m_panel.Width;
            // Uses the same bottom-strip reserve as ShopErrorDialog: the Back button's font height
            // plus 24 pixels, leaving room for the Back panel and the items panel.
            m_mainPanel.Height = m_panel.Height - m_resources.MediumBoldFont.Size - 10 - 10 - 4;

            m_table = m_mainPanel.CreateAddChild<UITable> ("main_table");
            m_table.RowSpacing = 5;

            LoFont fontCol0 = m_resources.LittleBoldFont;
            LoFont fontCol1 = m_resources.LittleBoldFont;
            LoFont fontCol2 = m_resources.LittleBoldFont;
            LoFont fontAction = m_resources.LittleBoldFont;

            UITableRow headingRow = CreateHeadingRow (m_table,
                                                      fontCol0,
                                                      LoColorConstants.Black,
                                                      LoColorConstants.Gray,
                                                      LoColorConstants.White,
                                                      Locale.Strings.ShopColumnItem,
                                                      Locale.Strings.ShopColumnPrice,
                                                      Locale.Strings.ShopColumnAction);
            m_rows.Add (headingRow);

            // These strings are sample text used only for the first layout pass, which sizes the
            // columns; they are replaced by "???" below and later by product data.
            string col0String = "Item";
            string col1String = "$MG0000";
            // The action column is sized for whichever of Buy, Owned or Full renders widest, so
            // relabelling the button never changes the column width.
            string col2String = LoRendererTextHelper.GetWidestString (m_renderer, 
                                                                      fontAction, 
                                                                      new string[] { Locale.Strings.ShopActionBuy,
                                                                                     Locale.Strings.ShopActionOwned,
                                                                                     Locale.Strings.ShopActionFull });

            UITableRow unlockRow = CreateRow (m_table,
                                              fontCol1,
                                              fontCol2,
                                              fontAction,
                                              LoColorConstants.Black,
                                              LoColorConstants.White,
                                              LoColorConstants.Black,
                                              LoColorConstants.Black,
                                              col0String,
                                              col1String,
                                              col2String,
                                              out m_unlockDescriptionLabel,
                                              out m_unlockPriceLabel,
                                              out m_purchaseUnlockButton);
            unlockRow.BorderThickness = 2;
            unlockRow.BorderColor = LoColorConstants.Black;
            unlockRow.BackgroundColor = LoColorConstants.White;
            m_rows.Add (unlockRow);

            UITableRow coinRow = CreateRow (m_table,
                                            fontCol1,
                                            fontCol2,
                                            fontAction,
                                            LoColorConstants.Black,
                                            LoColorConstants.White,
                                            LoColorConstants.Black,
                                            LoColorConstants.Black,
                                            col0String,
                                            col1String,
                                            col2String,
                                            out m_coinDescriptionLabel,
                                            out m_coinPriceLabel,
                                            out m_purchaseCoinButton);
            coinRow.BorderThickness = 2;
            coinRow.BorderColor = LoColorConstants.Black;
            coinRow.BackgroundColor = LoColorConstants.White;
            m_rows.Add (coinRow);

            // Room for three lines of the description font plus 24 pixels; for example, a 20-pixel
            // font gives 84.
            unlockRow.MinHeight = fontCol1.Size * 3 + 24;
            coinRow.MinHeight = fontCol1.Size * 3 + 24;

            m_table.UpdateLayout (m_renderer, 0, 0);
            m_table.UpdateSize (m_renderer);

            // Widens the description labels so that the table reaches about 95% of the screen
            // width. For example, a 960-wide screen and a 700-wide table give 912 - 700 = 212
            // extra pixels, while a table already wider than 912 gets 0.
            int extra = Math.Max (0, m_renderer.Width * 95 / 100 - m_table.Width);

            // Pinning MinWidth and MaxWidth to the same value fixes the description width, so long
            // product names later wrap instead of widening the table.
            m_unlockDescriptionLabel.MinWidth = m_unlockDescriptionLabel.Width + extra;
            m_unlockDescriptionLabel.MaxWidth = m_unlockDescriptionLabel.MinWidth;
            m_unlockDescriptionLabel.UpdateSize (m_renderer);

            m_coinDescriptionLabel.MinWidth = m_coinDescriptionLabel.Width + extra;
            m_coinDescriptionLabel.MaxWidth = m_coinDescriptionLabel.MinWidth;
            m_coinDescriptionLabel.UpdateSize (m_renderer);

            // The second layout and size pass picks up the widened labels.
            m_table.UpdateLayout (m_renderer, 0, 0);
            m_table.UpdateSize (m_renderer);

            // The table stays hidden, with placeholder text and hidden buttons, until UpdateTable
            // runs after the first successful refresh.
            m_table.Visible = false;
            m_unlockDescriptionLabel.Text = "???";
            m_unlockPriceLabel.Text = "???";
            m_purchaseUnlockButton.Visible = false;
            m_coinDescriptionLabel.Text = "???";
            m_coinPriceLabel.Text = "???";
            m_purchaseCoinButton.Visible = false;

            // The initial text only gives the label a size; UpdateStatusLabel replaces or hides
            // it.
            m_statusLabel = m_mainPanel.CreateAddChild<UILabel> ("status");
            m_statusLabel.Configure (m_renderer,
                                     m_resources.LittleFont,
                                     "placeholder",
                                     LoColorConstants.Black);

            UIFlowLayout layout = new UIFlowLayout ();
            layout.SetOrientation (UIOrientation.Vertical);
            layout.SetHorizontalAlignment (UIHorizontalAlignment.Middle);
            layout.SetVerticalAlignment (UIVerticalAlignment.Middle);
            m_mainPanel.Layout = layout;
        }

        /// <summary>
        /// Owned shows in the reset colours and is always visible, while Buy uses hint colours and
        /// is shown only when the service allows buying.
        /// </summary>
        private void UpdateUnlockStatus (InAppPurchaseProduct product)
        {
            m_unlockDescriptionLabel.Text = product.Name;
            m_unlockPriceLabel.Text = product.Price;
            m_unlockDescriptionLabel.UpdateSize (m_renderer);

            if (product.IsTicketValid)
            {
                GameColorConstants.ResetButtonColors (m_purchaseUnlockButton);
                m_purchaseUnlockButton.Label.Text = Locale.Strings.ShopActionOwned;
                m_purchaseUnlockButton.Visible = true;
            }
            else
            {
                GameColorConstants.HintButtonColors (m_purchaseUnlockButton);
                m_purchaseUnlockButton.Label.Text = Locale.Strings.ShopActionBuy;
                m_purchaseUnlockButton.Visible = LoIapService.CanBuy;
            }
        }

        private void UpdateCoinStatus (InAppPurchaseProduct product)
        {
            string count = Locale.Strings.ShopAssortedItems;
            // Fills the localised template: the type-count slot is always 3 here, and the total
            // slot comes from Globals.ItemPackTotalItems.
            count = count.Replace ("[TYPE_COUNT]", string.Format ("{0}", 3));
            count = count.Replace ("[TOTAL]", string.Format ("{0}", Globals.ItemPackTotalItems));

            m_coinDescriptionLabel.Text = string.Format ("{0} ({1})", product.Name, count);
            m_coinPriceLabel.Text = product.Price;
            m_coinDescriptionLabel.UpdateSize (m_renderer);

            // The pack button reads Full only when all three items have reached their caps;
            // AllowedToBuyMoreItems stays true while any one is below its cap.
            if (!AllowedToBuyMoreItems ())
            {
                GameColorConstants.ResetButtonColors (m_purchaseCoinButton);
                m_purchaseCoinButton.Label.Text = Locale.Strings.ShopActionFull;
                m_purchaseCoinButton.Visible = true;
            }
            else
            {
                GameColorConstants.HintButtonColors (m_purchaseCoinButton);
                m_purchaseCoinButton.Label.Text = Locale.Strings.ShopActionBuy;
                m_purchaseCoinButton.Visible = LoIapService.CanBuy;
            }
        }

        /// <summary>
        /// Rows whose product lookup returns null keep their previous text and button state, but
        /// the table is still laid out again.
        /// </summary>
        private void UpdateTable ()
        {
            InAppPurchaseProduct unlockProduct = LoIapService.GetProduct (c_unlockProductId);
            if (unlockProduct != null)
            {
                UpdateUnlockStatus (unlockProduct);
            }

            InAppPurchaseProduct coinProduct = LoIapService.GetProduct (c_coinProductId);
            if (coinProduct != null)
            {
                UpdateCoinStatus (coinProduct);
            }

            // The table is shown only when purchases are possible, regardless of whether the
            // product rows were filled.
            m_table.Visible = LoIapService.CanBuy;
            m_table.UpdateLayout (m_renderer, 0, 0);
            m_table.UpdateSize (m_renderer);
            m_mainPanel.UpdateLayout (m_renderer, 0, 0);
        }

        private void UpdateStatusLabel (string status)
        {
            // A null, empty or whitespace status hides the label; the layout is not redone in that
            // case.
            if (!string.IsNullOrWhiteSpace (status))
            {
                m_statusLabel.Visible = true;
                m_statusLabel.Text = status;
                m_statusLabel.UpdateSize (m_renderer);
                m_mainPanel.UpdateLayout (m_renderer, 0, 0);
            }
            else
            {
                m_statusLabel.Visible = false;
            }
        }

        /// <summary>
        /// Places the items panel in the bottom strip, shifted right by half the Back button's
        /// width. For a 48-pixel strip and a 30-high panel, the reserve is max(30, 48 - 9) = 39, so
        /// the panel sits 39 pixels above the bottom and is centred in the strip. A panel 60 high
        /// gives max(60, 54) = 60, which puts it flush with the bottom.
        /// </summary>
        private void PositionItemsPanel (UIPanel panel)
        {
            int height = m_resources.MediumBoldFont.Size + 10 + 10 + 4;
            panel.RelativeX += m_backButton.Width / 2;
            panel.RelativeY = m_panel.Height - Math.Max (panel.Height, height - (height - panel.Height) / 2);
        }

        public override void Start ()
        {
            // The row list is created before CreateMainPanel, because that method adds rows to it.
            m_rows = new List <UITableRow> ();
            m_panel = new UIPanel ();
            m_panel.Name = "main";
            m_panel.Width = m_renderer.Width;
            m_panel.Height = m_renderer.Height;

            CreateMainPanel ();
            m_itemsPanel = ItemsPanelHelper.CreateItemsPanel (m_panel,
                                                              m_renderer,
                                                              m_resources.GameTexture,
                                                              m_resources.TinyFont,
                                                              m_resources.LittleBoldFont,
                                                              m_gameContext.GameTickets,
                                                              false);
            CreateBackPanel ();
            // The panel is positioned after CreateBackPanel, because the X shift uses the Back
            // button's width.
            PositionItemsPanel (m_itemsPanel);
            m_panel.UpdateLayout (m_renderer, 0, 0);

            m_buttonInput = new ButtonInputHelper (m_panel, m_resources.GameTexture, m_backButton, m_backButton);
            // Each call links a button to its neighbours for directional navigation, chaining the
            // unlock button, the pack button and the Back button; null means there is no neighbour
            // in that direction.
            m_buttonInput.AddElement (m_purchaseUnlockButton, null, null, m_purchaseCoinButton, null);
            m_buttonInput.AddElement (m_purchaseCoinButton, m_purchaseUnlockButton, null, m_backButton, m_backButton);
            m_buttonInput.AddElement (m_backButton, m_purchaseCoinButton, m_purchaseCoinButton, null, null);

            m_state = ShopState.Initial;
            // RefreshStart acts only in Initial or IdleDisplay, so the state must be set to
            // Initial first on every Start.
            RefreshStart ();
        }

        public override void Stop ()
        {
            m_panel = null;
            m_buttonInput = null;
        }

        private void OnError ()
        {
            m_state = ShopState.IdleError;
            // The error dialog is started as a foreground task while the shop stays the main task.
            // The dialog later clears the foreground task and leaves the shop.
            TaskManager.ChangeForegroundTask ((int)GameTaskID.ShopErrorDialog);
        }

        /// <summary>
        /// Moves to WaitRefreshing only if RequestRefresh does not throw; the number in the status
        /// text tells the refresh wait apart from the two purchase waits.
        /// </summary>
        private void RefreshStart ()
        {
            if (m_state == ShopState.Initial || m_state == ShopState.IdleDisplay)
            {
                try
                {
                    LoIapService.RequestRefresh ();
                    m_state = ShopState.WaitRefreshing;
                    UpdateStatusLabel (string.Format ("{0}... ({1})", Locale.Strings.ShopPleaseWait, 1));
                }
                catch (Exception)
                {
                    OnError ();
                }
            }
        }

        /// <summary>
        /// Called after a refresh or a pack purchase. When pack tickets are still outstanding, it
        /// starts a consume and waits; otherwise it goes straight to IdleDisplay.
        /// </summary>
        private void ConsumeStart ()
        {
            if (m_state == ShopState.WaitRefreshing || m_state == ShopState.WaitBuying)
            {
                try
                {
                    InAppPurchaseProduct coinProduct = LoIapService.GetProduct (c_coinProductId);
                    LoIapService.LogProduct (coinProduct);

                    if (coinProduct != null && coinProduct.IsTicketValid && coinProduct.ConsumableTicketCount != 0)
                    {
                        // Saved so that OnConsumeFinish can tell whether the count dropped.
                        m_originalTicketCount = coinProduct.ConsumableTicketCount;
                        LoIapService.RequestConsume (c_coinProductId);
                        m_state = ShopState.WaitConsuming;
                    }
                    else
                    {
                        OnReady ();
                        UpdateStatusLabel (string.Empty);
                    }
                }
                catch (Exception)
                {
                    OnError ();
                }
            }
        }

        private void OnConsumeFinish ()
        {
            if (m_state == ShopState.WaitConsuming)
            {
                try
                {
                    bool consumed = false;
                    InAppPurchaseProduct coinProduct = LoIapService.GetProduct (c_coinProductId);
                    LoIapService.LogProduct (coinProduct);
                    if (coinProduct != null)
                    {
                        // If the ticket is still valid, the number consumed is the old count minus
                        // the new count; for example, 2 before and 1 after gives 1. If the ticket
                        // is no longer valid, at least one is assumed consumed. A result of zero
                        // or below falls through to OnError.
                        int bought = (coinProduct.IsTicketValid
                                      ? m_originalTicketCount - coinProduct.ConsumableTicketCount
                                      : 1);

                        if (bought > 0)
                        {
                            GameTickets gameTickets = m_gameContext.GameTickets;
                            // Adds one pack's amounts of each item and then saves the profile.
                            gameTickets.Undos = Math.Min (Int32.MaxValue, gameTickets.Undos + Globals.ItemPackUndos);
                            gameTickets.Lights = Math.Min (Int32.MaxValue, gameTickets.Lights + Globals.ItemPackLights);
                            gameTickets.Dynamite = Math.Min (Int32.MaxValue, gameTickets.Dynamite + Globals.ItemPackDynamite);
                            this.WriteSaveData ();
                            OnReady ();
                            UpdateStatusLabel (Locale.Strings.ShopSuccessConsumed);
                            consumed = true;
                        }
                    }

                    if (!consumed)
                    {
                        OnError ();
                    }
                }
                catch (Exception)
                {
                    OnError ();
                }
            }
        }

        /// <summary>
        /// Only the three Wait states lead to IdleDisplay, so calls from Initial or IdleError do
        /// nothing.
        /// </summary>
        private void OnReady ()
        {
            if (m_state == ShopState.WaitRefreshing || m_state == ShopState.WaitBuying || m_state == ShopState.WaitConsuming)
            {
                UpdateTable ();
                ItemsPanelHelper.UpdateItemsPanel (m_itemsPanel, m_renderer, m_gameContext.GameTickets);
                m_state = ShopState.IdleDisplay;
            }
        }

        /// <summary>
        /// The unlock and pack handlers differ only in product ID and status number; the press
        /// handler in Update has already checked that the unlock is not owned.
        /// </summary>
        private void OnPurchaseUnlock ()
        {
            if (m_state == ShopState.IdleDisplay)
            {
                try
                {
                    m_purchaseProductId = c_unlockProductId;
                    LoIapService.RequestPurchase (m_purchaseProductId);
                    m_state = ShopState.WaitBuying;
                    UpdateStatusLabel (string.Format ("{0}... ({1})", Locale.Strings.ShopPleaseWait, 2));
                }
                catch (Exception)
                {
                    OnError ();
                }
            }
        }

        private void OnPurchaseCoin ()
        {
            if (m_state == ShopState.IdleDisplay)
            {
                try
                {
                    m_purchaseProductId = c_coinProductId;
                    LoIapService.RequestPurchase (m_purchaseProductId);
                    m_state = ShopState.WaitBuying;
                    UpdateStatusLabel (string.Format ("{0}... ({1})", Locale.Strings.ShopPleaseWait, 3));
                }
                catch (Exception)
                {
                    OnError ();
                }
            }
        }

        /// <summary>
        /// Writes the profile only when GameTickets reports changes.
        /// </summary>
        private void WriteSaveData ()
        {
            if (m_gameContext.GameTickets.IsDirty)
            {
                GameSaveData.WriteProfile (m_gameContext.GameTickets, m_gameContext.GameStats);
            }
        }

        /// <summary>
        /// Mirrors the store ticket into the save data in both directions: a null product or an
        /// invalid ticket clears AllStagesUnlocked.
        /// </summary>
        private void UpdateUnlockTicket ()
        {
            InAppPurchaseProduct unlockProduct = LoIapService.GetProduct (c_unlockProductId);
            LoIapService.LogProduct (unlockProduct);
            if (unlockProduct != null && unlockProduct.IsTicketValid)
            {
                m_gameContext.GameTickets.AllStagesUnlocked = true;
            }
            else
            {
                m_gameContext.GameTickets.AllStagesUnlocked = false;
            }

            WriteSaveData ();
        }

        private bool AllowedToBuyMoreItems ()
        {
            return (m_gameContext.GameTickets.Undos < Globals.MaxUndos ||
                    m_gameContext.GameTickets.Dynamite < Globals.MaxDynamite ||
                    m_gameContext.GameTickets.Lights < Globals.MaxLights);
        }

        /// <summary>
        /// Polls the purchase service first, so that the busy, dirty and error flags read below
        /// describe the current frame.
        /// </summary>
        public override void Update ()
        {
            // Input visibility is set again every frame: it is shown by default, then hidden while
            // the service is busy or while the shop lacks focus.
            m_buttonInput.Visible = true;
            LoIapService.Update ();
            bool dirty = LoIapService.IsDirty;
            bool error = LoIapService.ErrorOccurred;

            if (LoIapService.IsBusy)
            {
                m_buttonInput.Visible = false;
            }

            // An error takes priority over a dirty state, so a frame that reports both goes to
            // IdleError without advancing the state machine.
            if (error)
            {
                OnError ();
            }
            else if (dirty)
            {
                // Dirty states are ignored in Initial, IdleDisplay and IdleError.
                switch (m_state)
                {
                    case ShopState.WaitRefreshing:
                        UpdateUnlockTicket ();
                        ConsumeStart ();
                        break;

                    case ShopState.WaitConsuming:
                        OnConsumeFinish ();
                        break;

                    case ShopState.WaitBuying:
                        // A pack purchase must be consumed before its items are granted, whereas
                        // the unlock only needs its ticket copied into the save data.
                        if (m_purchaseProductId == c_coinProductId)
                        {
                            ConsumeStart ();
                        }
                        else
                        {
                            UpdateUnlockTicket ();
                            OnReady ();
                            UpdateStatusLabel (Locale.Strings.ShopSuccessPurchased);
                        }
                        break;
                }
            }

            if (!HasFocus)
            {
                m_buttonInput.Visible = false;
            }

            if (HasFocus)
            {
                m_buttonInput.Update ();
                // Purchase buttons respond only in IdleDisplay, and each press plays either the
                // menu sound or the dead-end sound depending on whether a purchase was actually
                // started.
                if (m_state == ShopState.IdleDisplay)
                {
                    if (m_buttonInput.IsPressed (m_purchaseUnlockButton))
                    {
                        InAppPurchaseProduct unlockProduct = LoIapService.GetProduct (c_unlockProductId);
                        if (unlockProduct != null && !unlockProduct.IsTicketValid)
                        {
                            OnPurchaseUnlock ();
                            m_soundSystem.Play (m_resources.MenuSound,
                                                Priority.Low,
                                                StealOption.Oldest);
                        }
                        else
                        {
                            m_soundSystem.Play (m_resources.MenuDeadEndSound,
                                                Priority.Low,
                                                StealOption.Oldest);
                        }
                    }
                    else if (m_buttonInput.IsPressed (m_purchaseCoinButton))
                    {
                        if (AllowedToBuyMoreItems ())
                        {
                            OnPurchaseCoin ();
                            m_soundSystem.Play (m_resources.MenuSound,
                                                Priority.Low,
                                                StealOption.Oldest);
                        }
                        else
                        {
                            m_soundSystem.Play (m_resources.MenuDeadEndSound,
                                                Priority.Low,
                                                StealOption.Oldest);
                        }
                    }
                }

                // Back is checked in every state whenever the shop has focus, so the player can
                // leave while a request is pending.
                if (m_buttonInput.IsPressed (m_backButton))
                {
                    TaskManager.ChangeMainTask (OriginatingTask);
                    m_soundSystem.Play (m_resources.MenuBackSound,
                                        Priority.Low,
                                        StealOption.Oldest);
                }
            }
        }

        public override void Render ()
        {
            // Clears to white before drawing, which makes the shop opaque; the error dialog draws
            // on top of it without clearing.
            m_renderer.SetClearColor (LoColorConstants.White);

            m_renderer.Begin ();
            m_renderer.Clear ();
            m_panel.Render (m_renderer);
            m_renderer.End ();
        }
    }
}
