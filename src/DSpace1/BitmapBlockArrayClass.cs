using System;
using System.Windows.Forms;
using System.Drawing;


namespace DSpace1
{
    // DSpace2d_Support_Class provides subroutines to support DSpace2d
    // which may also be useful for decision space research and
    // interactive use.

    public class BitmapBlockArrayClass     // 2-d map array of image blocks
    {
        // USE:
        // The ImageBitmap is a bitmap image file loaded in that may be of diverse size, type and pixel format.
        // The 1d array of Bitmaps BM1Darr usually contains subregions of that ImageBitmap, block as evenly-sized
        // and arranged as possible. For example, an 800x600 ImageBitmap could have an array of Bitmaps consisting of
        // 5 columns of blocks or Bitmaps of width 160 by 4 rows of Bitmaps of height 150.  The array is stored in 1d as consecutive
        // rows of blocks with index BMind = (row-1)*Nblocks_wide + column. 
        // The 2d arrangement is imlied by the number of columns and number of rows. No checking for width=0, etc.

        // Bitmaps are stored this way for Sequence Adaptive Scrolling with color space data rendered
        // as image blocks. This can also accommodate more general image data in the ImageBitmap
        // and all other data rendered in the 1d Bitmap Array. The number of blocks may be larger than
        // the number of image blocks as long as the index is unique. The blocks are generally 'in use'.        
        // (This is not really quite symmetric but that's the way it is.) 
        internal int nImgsX;
        internal int nImgsY;
        public System.Drawing.Bitmap[] BM1Darr;
        public System.Drawing.Bitmap ImageBitmap;
        public int imgWid;
        public int imgHt;
        public int bmWid;
        public int bmHt;
        public int Incr;
        public int XIncr;
        public int YIncr;
        public bool ImgBitmapValid;
        public bool[] BitmapElementValid;  // not used now
        private bool loadFromImage;
        private bool storeToImage;
        public System.Windows.Forms.Button[] BtnArray;
        private bool btnarrvalid;
        private static int SPinUse;
        private int maxIndx = -1;

        private int filled;
        public int Filled
        {
            get { return filled; }
        }

        private bool loadFromArr = true;
        public bool LoadFromImage
        {
            get { return loadFromImage; }
            // Turning LoadFromImage on turns LoadFromArr off, and the reverse. Store flags are
            // independent of each other.
            set { loadFromImage = value; loadFromArr = !LoadFromImage; }
        }
        public bool StoreToImage
        {
            get { return storeToImage; }
            set { storeToImage = value; }
        }

        private bool storeToArr = true;
        public bool StoreToArr
        {
            get { return storeToArr; }
            set { storeToArr = value; }
        }

        public bool LoadFromArr
        {
            get { return loadFromArr; }
            set { loadFromArr = value; loadFromImage = !loadFromArr; }
        }
        public bool Btnarrvalid
        {
            get { return btnarrvalid; }
        }

        public void initBtnArr()
        {
            if (BM1Darr != null)
            {
                int imax = BM1Darr.Length;
                int nmax = imax;
                // If allocation fails, nmax no longer matches imax and no buttons are built.
                // Btnarrvalid then stays as it was.
                try { BtnArray = new Button[imax]; }
                catch { nmax = 0; }
                if (nmax == imax)
                {
                    // Buttons start at index 1 to match block numbering, so BtnArray[0] stays
                    // null.
                    int i = 1;
                    int x = 0;
                    int y = 0;
                    int x2 = bmWid - 1;
                    int y2 = bmHt - 1;
                    int ix = 1;
                    int iy = 1;
                    btnarrvalid = true;
                    while (i < imax)
                    {
                        BtnArray[i] = new System.Windows.Forms.Button();

                        // Wrap to the next row after nImgsX buttons so the grid lines up with the
                        // block layout.
                        if (ix > nImgsX) { ix = 1; iy++; y += bmHt; y2 += bmHt; x = 0; x2 = bmWid - 1; }
                        BtnArray[i].FlatAppearance.BorderSize = 0;
                        BtnArray[i].FlatStyle = System.Windows.Forms.FlatStyle.Flat;
                        BtnArray[i].Location = new System.Drawing.Point(x, y);
                        BtnArray[i].Margin = new System.Windows.Forms.Padding(0);
                        BtnArray[i].Padding = new System.Windows.Forms.Padding(0);
                        BtnArray[i].Name = "BtnArray[" + i.ToString() + "]";
                        BtnArray[i].Size = new System.Drawing.Size(bmWid, bmHt);
                        BtnArray[i].TabIndex = 0;
                        BtnArray[i].UseVisualStyleBackColor = true;

                        ix++; x += bmWid; x2 += bmWid; 
                        i++;

                    }
                }
            }

        }
        // constructors:
        public BitmapBlockArrayClass(int nElemsX, int nElemsY, int imgXdim, int imgYdim)
        {
            initBitmap2DArr(nElemsX, nElemsY, imgXdim, imgYdim);
        }

        // constructor given the num of blocks
        // and the 'from' bitmap
        // Dicing is used to compute the bitmap size.
        public BitmapBlockArrayClass(System.Drawing.Bitmap BM, int numX, int numY)
        {
            if (BM != null)
            {
                // Only a bitmap with a defined pixel format is copied. Otherwise the object is
                // left with no array, and callers must check ImgBitmapValid.
                bool ok = (BM.PixelFormat != System.Drawing.Imaging.PixelFormat.Undefined);
                if (ok)
                {
                    nImgsX = numX;
                    nImgsY = numY;
                    try
                    {
                        // A private copy is taken so that later dicing and splicing never draw
                        // into the caller's bitmap.
                        ImageBitmap = new Bitmap(BM);
                    }
                    catch { ok = false; }
                    if (ok)
                    {
                        ImgBitmapValid = true;
                        // Block size is the integer quotient, so leftover edge pixels are not
                        // diced. For example, 800x600 split into 5 by 4 gives 160x150 blocks, and
                        // 803 pixels wide would still give 160.
                        imgWid = BM.Width / numX;
                        imgHt = BM.Height / numY;
                        try
                        {
                            initBitmap2DArr(numX, numY, imgWid, imgHt);
                        }
                        catch { ok = false; }
                        if (ok)
                        {
                            Dice();                            // sets other bitmap fields 
                                                               // dices and loads the BM1Darr
                        }
                    }
                }
            }
        }
        // store a 'n the 2d map' to BBAC at index i
        // and retrieve the appropriate sequence
        public Bitmap this[int i]
        {
            // The getter reads from exactly one source. The LoadFromImage and LoadFromArr setters
            // keep the two flags opposite, so a cached block and a region cut from ImageBitmap are
            // never mixed. An index outside 1..maxIndx yields null when reading from the array.
            get { Bitmap BM = null; if (loadFromArr) { if (IndexOK(i)) BM = BM1Darr[i]; } else if (loadFromImage) { BM = GetImageBitmapRegion(i); } return BM; }
            // Storing may update both the array and ImageBitmap. DSdata.UPDinUse is raised around
            // the image write and the region is drawn only when the count is exactly 1, so a
            // nested store does not draw. Null bitmaps and an Undefined pixel format (0) are
            // ignored.
            set { Bitmap BM = value; if (BM == null) return; if (BM.PixelFormat == 0) return; if (storeToArr) { if (IndexOK(i)) BM1Darr[i] = BM; } if (storeToImage) { if (IndexOK(i)) { DSdata.UPDinUse += 1; if (DSdata.UPDinUse == 1) StoreImageBitmapRegion(BM, i); DSdata.UPDinUse -= 1; } } }
        }

        // initializes 2d map array to NelemsX by NelemsY when size = NelemsParX * NelemsParY
        //  so allocates 1d array of pointers to the bitmap images. 
        public void initBitmap2DArr(int NelemsX, int NelemsY, int imgXdim, int imgYdim)
        {
            int NelemsParX = NelemsX;
            int NelemsParY = NelemsY;
            int size = NelemsParX * NelemsParY;
            // Blocks are numbered from 1, so the array gets one extra slot. Slot 0 is never
            // filled. For example, 5 by 4 blocks gives maxIndx 20 and an array of length 21.
            maxIndx = size;
            size++;
            BM1Darr = new Bitmap[size];
            nImgsX = NelemsParX;
            nImgsY = NelemsParY;
            filled = 0;
            bmWid = imgXdim;
            bmHt = imgYdim;
            BitmapElementValid = new bool[size];
        }

        // imports the bitmap to the 'arr' which
        // is 'cut' into the blocks
        public void importBitmapImageToArray(System.Drawing.Bitmap BM)
        {  // into full array from image
            if (BM != null)
            {
                if (BM.PixelFormat != 0) { LoadImageBlock(BM); }
            }
        }

        public void importBitmapToBitmapImage(System.Drawing.Bitmap BM)
        {
            if (BM != null)
            {
                if (BM.PixelFormat != 0)
                {
                    bool ok = true;
                    try { ImageBitmap = new Bitmap(BM); }
                    catch { ok = false; }
                    ImgBitmapValid = ok;
                    if (ok)
                    {
                        imgWid = BM.Width;
                        imgHt = BM.Height;
                    }
                }
            }
        }

        // does what it says with bounds checking, will retain only bmWid by bmHt
        public void StoreImageItem(int b, System.Drawing.Bitmap bm)
        {
            // Only the upper bound and null are checked here.
            if ((b <= maxIndx) & (bm != null))
            {
                // A missing destination is created at the current block size. A larger source is
                // cut off at bmWid by bmHt, and a smaller one leaves the rest blank.
                if (BM1Darr[b] == null) { BM1Darr[b] = new System.Drawing.Bitmap(bmWid, bmHt); }
                PutBitmap(bm, BM1Darr[b], 0, 0);
            }
        }

        // 'dices' source image and puts arranges the blocks in the 2d array of bitmaps
        public void LoadImageBlock(System.Drawing.Bitmap src)  // cut 'the map' into a 2d array of bitmaps
        {
            if ((src != null) & (bmWid > 0) & (bmHt > 0))
            {
                if (src.PixelFormat != 0)
                {
                    int Incr = 1;
                    // The number of whole blocks that fit across and down the source. Dicing also
                    // stops at maxIndx, whichever limit comes first.
                    int sw = src.Width / bmWid;
                    int sh = src.Height / bmHt;
                    bool ok = (BM1Darr != null);
                    filled = 0;
                    if (ok)
                    {
                        int x = 0;
                        int y = 0;
                        int ix = 1;
                        int iy = 1;
                        int x2 = bmWid - 1;
                        int y2 = bmHt - 1;
                        // The first failed copy sets ok to false and ends dicing, so later blocks
                        // keep their earlier contents.
                        while (ok && (ix <= sw) && (iy <= sh) && (Incr <= maxIndx))
                        { // do the block copy and store it the 1d array of bitmap images
                          //   if this 2d array index Incr is not valid we have trouble

                            if (BM1Darr[Incr] == null) { BM1Darr[Incr] = new System.Drawing.Bitmap(bmWid, bmHt, src.PixelFormat); }

                            ok = (BM1Darr[Incr] != null);
                            if (ok)
                            {
                                try
                                {
                                    using (Bitmap block = GetCopy(src, x, y, x2, y2))
                                        PutBitmap(block, BM1Darr[Incr], 0, 0);
                                }
                                catch { ok = false; }
                                // filled records the highest index written. IndexToIJ and
                                // IndexToXY accept only indices up to this value.
                                if (ok && (Incr > filled)) { filled = Incr; }
                            }
                            ix++; x += bmWid; x2 += bmWid; Incr++;
                            if (ix > sw)
                            {
                                ix = 1; iy++; y += bmHt; y2 += bmHt; x = 0; x2 = bmWid - 1;
                            }
                        }
                    }
                }
            }
        }

        // diced the given src to the specified size for retrieval by index
        // recomputes the number of blocks needed for the array dimensions.
        public void LoadImageBlock(System.Drawing.Bitmap src, int wid, int ht)  // cut 'the map' into a 2d array of bitmaps
        {
            // Setting the block size alone does not resize BM1Darr. The count of blocks stored is
            // still capped by maxIndx.
            bmWid = wid;
            bmHt = ht;
            LoadImageBlock(src);
        }

        public void TransferImageItem(BitmapBlockArrayClass BB1, int i1, int j1, BitmapBlockArrayClass BB2, int i2, int j2)
        {
            int X, Z;
            X = ijToIndex(BB1, i1, j1);
            Z = ijToIndex(BB2, i2, j2);
            // Index 0 from ijToIndex means out of range. The item is copied only when both source
            // and destination blocks already exist.
            var ok = (X != 0) && (Z != 0);
            if (ok)
            {
                if (BB1.BM1Darr[X] == null) { ok = false; }
                if (BB2.BM1Darr[Z] == null) { ok = false; }
                if (ok)
                {
                    BB2.StoreImageItem(Z, BB1.BM1Darr[X]);
                }
            }
        }

        public bool IndexOK(int i)
        {
            bool ok = true;
            if ((i < 1) | (i > maxIndx)) { ok = false; }
            return ok;
        }
        public bool ijOK(BitmapBlockArrayClass BB, int i, int j)
        {
            bool ok = (BB != null);
            if (ok)
            {
                if ((i < 1) || (j < 1))
                {
                    ok = false;
                }
                else if ((i > BB.nImgsX) || (j > BB.nImgsY))
                {
                    ok = false;
                }
            }
            return ok;
        }
        public int ijToIndex(BitmapBlockArrayClass BB, int i, int j)
        {
            int b = 0;
            if (BB != null)
            {
                if ((i >= 1) & (j >= 1) & (i <= BB.nImgsX) & (j <= BB.nImgsY))
                {
                    // Blocks are laid out row by row with 1-based i (column) and j (row). For
                    // example, with nImgsX 5, i=3 and j=2 give index 8. A result of 0 means i or j
                    // was out of range, and callers treat 0 as "no block".
                    b = (j - 1) * BB.nImgsX + i;
                }
                // A computed index past maxIndx is clamped to the last slot rather than rejected.
                if (b > BB.maxIndx)
                {
                    b = BB.maxIndx;
                }
            }
            return b;
        }

        public void IndexToIJ(BitmapBlockArrayClass BB, int b, ref int i, ref int j)
        {
            i = 0;
            j = 0;

            // Only indices up to the highest block filled by dicing convert. Anything else leaves
            // i and j at 0, which ijToIndex then turns into index 0.
            if ((BB != null) && (b >= 1) & (b <= BB.filled))
            {
                i = (b - 1) % BB.nImgsX + 1;
                j = (b - 1) / BB.nImgsX + 1;
            }

        }
        public void IndexToXY(int b, ref int x, ref int y)
        {
            x = 0;
            y = 0;
            // Any block of the grid has its place, diced or not; an index outside 1..maxIndx gives
            // (0,0).
            if ((b >= 1) & (b <= maxIndx))
            {
                // For example, b=8, nImgsX=5, bmWid=160 and bmHt=150 give column 7%5=2, so x=320,
                // and row 7/5=1, so y=150.
                x = (b - 1) % nImgsX;     // CONVERT IJ TO X
                x = x * bmWid;
                y = (b - 1) / nImgsX;      // CONVERT IJ TO Y
                y = y * bmHt;
            }
        }
        public void IndexToXY(BitmapBlockArrayClass BB, int b, ref int x, ref int y)
        {
            x = 0;
            y = 0;
            if ((BB != null) && (b >= 1) & (b <= BB.maxIndx))
            {
                x = (b - 1) % BB.nImgsX;
                x = x * BB.bmWid;
                y = (b - 1) / BB.nImgsX;
                y = y * BB.bmHt;
            }
        }

        public Bitmap GetImageBitmapRegion(int index)
        {
            Bitmap BM = null;
            if (IndexOK(index) && (ImageBitmap != null))
            {
                int x = 0;
                int y = 0;
                IndexToXY(index, ref x, ref y);
                int x2 = x + bmWid - 1;
                int y2 = y + bmHt - 1;
                int sw = x2 - x + 1;
                int sh = y2 - y + 1;
                if ((sw < 1) | (sh < 1)) { return null; }
                Rectangle R = new Rectangle(x, y, sw, sh);
                BM = new Bitmap(sw, sh);
                Graphics g = Graphics.FromImage(BM);
                // The shared source image is locked only while it is read.
                lock (ImageBitmap)
                {
                    g.DrawImage(ImageBitmap, 0, 0, R, GraphicsUnit.Pixel);
                }
                g.Dispose();
            }
            return BM;
        }

        public void StoreImageBitmapRegion(System.Drawing.Bitmap src, int index)
        {
            // This repeats the check from the indexer. It draws only while the indexer's UPDinUse
            // count is 1, so calling it directly with the count at 0 does nothing.
            if (DSdata.UPDinUse == 1)
                if (IndexOK(index) && (ImageBitmap != null))
                {
                    int x = 0;
                    int y = 0;
                    bool ok = true;
                    IndexToXY(index, ref x, ref y);

                    Point P = new Point(x, y);
                    Graphics g = null;
                    try { g = Graphics.FromImage(ImageBitmap); }
                    catch { ok = false; }
                    if (ok) { g.DrawImage(src, P); }
                    if (g != null) { g.Dispose(); }
                }
        }

        public void PutBitmap(System.Drawing.Bitmap src, System.Drawing.Image dest, int x, int y)
        {
            System.Drawing.Point P = new Point(x, y);
            // Drawing holds a lock on the destination image so that concurrent draws into the same
            // bitmap do not overlap.
            lock (dest)
            {
                Graphics g = Graphics.FromImage(dest);
                g.DrawImage(src, P);
                g.Dispose();
            }
        }


        public Bitmap GetCopy(System.Drawing.Bitmap src, int x1, int y1, int x2, int y2)
        {
            // The corners are inclusive: x1=0 and x2=159 give a width of 160. An empty or inverted
            // rectangle returns null, and PutBitmap would then get a null source.
            int sw = x2 - x1 + 1;
            int sh = y2 - y1 + 1;
            if ((sw < 1) | (sh < 1)) { return null; }
            Rectangle R = new Rectangle(x1, y1, sw, sh);
            Bitmap BM = new Bitmap(sw, sh);
            Graphics g = Graphics.FromImage(BM);
            lock (src)
            {
                g.DrawImage(src, 0, 0, R, GraphicsUnit.Pixel);
            }
            g.Dispose();
            return BM; 
        }

        public void Transfer(BitmapBlockArrayClass BB1, BitmapBlockArrayClass BB2, int start, int len)
        {
            if ((BB1 != null) & (BB2 != null))
            {
                int b = start;
                int C = 1;
                int len2 = BB2.maxIndx;
                int i1 = 1;
                int j1 = 1;
                int i2 = 1;
                int j2 = 1;

                // The length is clipped to the blocks remaining in BB1 from start, and then to
                // BB2's capacity. The destination always starts at index 1, so for example start 6
                // with len 3 copies 6, 7 and 8 into 1, 2 and 3.
                if (start + len - 1 > BB1.maxIndx) { len = (BB1.maxIndx - start + 1); }
                if (len > 0)
                {

                    if (len2 < len) { len = len2; }

                    while ((b - start + 1 <= len) && (C <= len2))
                    {
                        // The indices go through i,j and back to an index because
                        // TransferImageItem takes grid coordinates. Indices past either array's
                        // filled become 0 and are skipped.
                        IndexToIJ(BB1, b, ref i1, ref j1);
                        IndexToIJ(BB2, C, ref i2, ref j2);
                        TransferImageItem(BB1, i1, j1, BB2, i2, j2);
                        b = b + 1;
                        C = C + 1;
                    }
                }
            }
        }

        public void Dice()
        {
            if (ImgBitmapValid)
            {
                // The image size is refreshed from the current ImageBitmap before dicing. The
                // block size is left as it was unless Dice(wid, ht) is used.
                imgWid = ImageBitmap.Width;
                imgHt = ImageBitmap.Height;
                LoadImageBlock(ImageBitmap);
            }
        }

        public void Dice(int wid, int ht)  // dice(optional width, height)
        {
            if (ImgBitmapValid)
            {
                imgWid = ImageBitmap.Width;
                imgHt = ImageBitmap.Height;
                bmWid = wid;
                bmHt = ht;
                LoadImageBlock(ImageBitmap);
            }
        }

        public void Splice()    // use Nblocks, bmWid and bmHt to splice blocks 1d array of image map blocks in to full array.
        {                       // ClassImgBitmap is created with values stored in methods.
            Splice(1);
        }

        public void Splice(int start) // splice starting a specified index
        {
            // SPinUse is static, so it is shared by every instance. A Splice started while any
            // other Splice is running returns at once without drawing anything. The counter must
            // be restored on every path out, or all later splices are skipped.
            if (SPinUse != 0) { return; }
            SPinUse++; // max 1
            // until next line.... can be several ms, SPinUse is blocked
            try
            {
                if (ImageBitmap == null)
                {
                    // When there is no full image yet, one is built to exactly hold the grid: 5x4
                    // blocks of 160x150 give 800x600.
                    imgWid = nImgsX * bmWid;
                    imgHt = nImgsY * bmHt;
                    ImageBitmap = new System.Drawing.Bitmap(imgWid, imgHt);
                }
                if (ImageBitmap != null)
                {
                    int b = start;
                    int sw = imgWid / bmWid;
                    int sh = imgHt / bmHt;
                    bool ok = (BM1Darr != null);
                    if (ok)
                    {
                        int x = 0;
                        int y = 0;
                        int ix = 1;
                        int iy = 1;
                        int x2 = bmWid - 1;
                        int y2 = bmHt - 1;
                        while (ok && (ix <= sw) && (iy <= sh) && (b <= maxIndx))
                        { // copy the image block from the member of the bitmap array to the 
                          // full array image position

                            ok = (BM1Darr[b] != null);
                            if (ok)
                            {
                                try
                                {
                                    PutBitmap(BM1Darr[b], ImageBitmap, x, y);
                                }
                                catch { ok = false; }
                            }
                            ix++; x += bmWid; x2 += bmWid; b++;
                            if (ix > sw)
                            {
                                ix = 1; iy++; y += bmHt; y2 += bmHt; x = 0; x2 = bmWid - 1;
                            }
                        }
                    }
                }
            }
            finally
            {
                SPinUse--;
            }
        }

        public int ClickItem2d(int xofs, int yofs)  //  hit test; return index of 2d array 1 array item >=1 to max
        {
            int result = 0;
            int ix = 1;
            int iy = 1;
            // This is the hit test: integer division of the offset by the block size gives the
            // 1-based column and row. For example, with 160x150 blocks and 5 columns, (330,200)
            // gives column 3, row 2, index 8. A negative offset returns 0. The result is not
            // compared with maxIndx here.
            if (yofs >= 0) {  iy = yofs / bmHt + 1; } else { return 0; }; 
            if (xofs >= 0) { ix = xofs / bmWid + 1; } else { return 0; }
            result = (iy - 1) * nImgsX + ix;
            return result;
        }
    }
}
