<?xml version="1.0" encoding="utf-8"?>
<!--
  Complete output: every element of a NONMEM result file (<run>.xml, psn.xml) in document order.
  Vectors (nm:val) and matrices (nm:row/nm:col) become tables, the rest name/value blocks.
  HtmlHelper.XmlTransToHtml repoints the style.css link to the current theme and turns "&lt;" and
  "&amp;" back into "<" and "&" afterwards, so texts are escaped once more here.
-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
                xmlns:nm="http://namespaces.oreilly.com/xmlnut/address" exclude-result-prefixes="nm">
  <xsl:output method="html" encoding="utf-8"/>

  <xsl:template match="/">
    <html>
      <head>
        <meta charset="utf-8"/>
        <title>NONMEM output</title>
        <link rel="stylesheet" type="text/css" href="style.css"/>
      </head>
      <body>
        <xsl:apply-templates select="*"/>
      </body>
    </html>
  </xsl:template>

  <xsl:template match="*">
    <div class="node">
      <!-- The viewer opens the page at #final: the last final objective function value. -->
      <xsl:if test="self::nm:final_objective_function and not(following::nm:final_objective_function)">
        <xsl:attribute name="id">final</xsl:attribute>
      </xsl:if>
      <div class="name">
        <xsl:value-of select="local-name()"/>
        <xsl:for-each select="@*">
          <xsl:text> </xsl:text><xsl:value-of select="local-name()"/>=<xsl:value-of select="."/>
        </xsl:for-each>
      </div>
      <xsl:choose>
        <xsl:when test="nm:val">
          <table>
            <tr><xsl:for-each select="nm:val"><th><xsl:value-of select="@nm:name"/></th></xsl:for-each></tr>
            <tr><xsl:for-each select="nm:val"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
          </table>
        </xsl:when>
        <xsl:when test="nm:row">
          <table>
            <tr><th/><xsl:for-each select="nm:row[last()]/nm:col"><th><xsl:value-of select="@nm:cname"/></th></xsl:for-each></tr>
            <xsl:for-each select="nm:row">
              <tr><th><xsl:value-of select="@nm:rname"/></th><xsl:for-each select="nm:col"><td><xsl:value-of select="."/></td></xsl:for-each></tr>
            </xsl:for-each>
          </table>
        </xsl:when>
        <xsl:when test="*">
          <xsl:apply-templates select="*"/>
        </xsl:when>
        <xsl:otherwise>
          <pre><xsl:call-template name="escape"><xsl:with-param name="text" select="string(.)"/></xsl:call-template></pre>
        </xsl:otherwise>
      </xsl:choose>
    </div>
  </xsl:template>

  <!-- Writes "&" and "<" as the texts "&amp;" and "&lt;" (see the note at the top). -->
  <xsl:template name="escape">
    <xsl:param name="text"/>
    <xsl:choose>
      <xsl:when test="contains($text, '&amp;')">
        <xsl:call-template name="escape"><xsl:with-param name="text" select="substring-before($text, '&amp;')"/></xsl:call-template>
        <xsl:text>&amp;amp;</xsl:text>
        <xsl:call-template name="escape"><xsl:with-param name="text" select="substring-after($text, '&amp;')"/></xsl:call-template>
      </xsl:when>
      <xsl:when test="contains($text, '&lt;')">
        <xsl:value-of select="substring-before($text, '&lt;')"/>
        <xsl:text>&amp;lt;</xsl:text>
        <xsl:call-template name="escape"><xsl:with-param name="text" select="substring-after($text, '&lt;')"/></xsl:call-template>
      </xsl:when>
      <xsl:otherwise><xsl:value-of select="$text"/></xsl:otherwise>
    </xsl:choose>
  </xsl:template>
</xsl:stylesheet>
