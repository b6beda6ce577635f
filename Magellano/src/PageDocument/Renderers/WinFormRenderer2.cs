/*
 * Renders a Document as one HTML page in a WebBrowser control, using HtmlRenderer with its default
 * CSS, Bootstrap and chart output turned on. A ScriptManager is attached as the browser's
 * scripting object, so script on the page can send back chart images and table row changes. It
 * writes the images to the document's charts and forwards row changes to the hosting panel.
 */
using zentaVio;
using PageDocument.Charting;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TheArtOfDev.HtmlRenderer.WinForms;
using valnoLio;
using System.Windows.Forms.DataVisualization.Charting;
using Magellano.Tools;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Resources;
using NHyphenator.Language;
using static zentaVio.Generic;
using Magellano;

namespace PageDocument.Renderers
{
    public class WinFormRenderer2
    {
        private WebBrowser browser;
        private Document document;
        private HtmlRenderer html;

        /// <summary>
        /// Returns null for a missing or empty document. The browser, renderer and document fields
        /// are replaced on each call.
        /// </summary>
        public WebBrowser Render(Document document, BackPanel form = null)
        {
            if(document == null || document.Controls.Count == 0)
            {
                return null;
            }

            browser = new WebBrowser();
            html = new HtmlRenderer();
            this.document = document;
            
            html.UseDefaultCSS = true;
            html.UseBootstrap = true;
            html.UseCharts = true;

            browser.Name = "renderering_engine";
            browser.AllowNavigation = true;
            browser.ObjectForScripting = new ScriptManager(document, form);
            browser.DocumentText = html.Render(document);
            browser.Refresh();
            // Pending window messages are processed before the browser is returned.
            System.Windows.Forms.Application.DoEvents();

            return browser;
        }

        public void ResizeControls(int forceWidth = 0)
        {

        }

        /// <summary>
        /// ComVisible is needed for the WebBrowser to accept this object as ObjectForScripting; its
        /// public methods are what page script reaches through window.external.
        /// </summary>
        [ComVisible(true)]
        public class ScriptManager
        {
            private Document document;
            private BackPanel form;

            public ScriptManager(Document document, BackPanel form)
            {
                this.document = document;
                this.form = form;
            }

            /// <summary>
            /// Accepts either a data URL, whose header up to the first comma is removed
            /// (data:image/png;base64,AAAA becomes AAAA), or bare base64. The decoded image is
            /// copied into a new Bitmap because an image read by Image.FromStream depends on its
            /// stream, which is disposed here. Names that match no chart are ignored.
            /// </summary>
            public void updateChartImage(string chartName, string base64ImageData)
            {
                if(document == null || document.IsEmpty())
                {
                    return;
                }

                Document.Chart chart = (Document.Chart)document.FindByName(chartName, document.Controls);
                if (chart != null)
                {
                    using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(base64ImageData.StartsWith("data:image")
                                                            ? base64ImageData.Substring(base64ImageData.IndexOf(',') + 1)
                                                            : base64ImageData)))
                    {
                        using (Image streamImage = Image.FromStream(ms))
                        {
                            chart.AlternateImage = new Bitmap(streamImage);
                        }
                    }
                }

            }

            /// <summary>
            /// Forwarded only when the renderer was given a panel.
            /// </summary>
            public void tableRowIndexChanged(string tableName, int rowIndex)
            {
                if(form != null)
                {
                    form.TableRowIndexChanged(tableName, rowIndex);
                }
            }

        }
    }
}
